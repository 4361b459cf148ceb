/*
 * Shrine that works once: the first Interaction adds a "shrine" quest value and turns on its
 * light. With withScore it also plays a sound and awards score, and later calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	public class Shrine : FieldThing
	{
		public bool isInteracted;
		public Light light;

		public Shrine ()
		{
		}

		public void Interaction (bool withScore)
		{
			if (isInteracted == false) {
				isInteracted = true;

				QuestManager.Instance.AddQuestValue ("shrine");
				light.gameObject.SetActive (true);

				if (withScore) {
					SoundManager.Instance.Play ("shrine");

					// Score scales with the difficulty cast to int: difficulty 3 gives 90. That is
					// shown as "+90", added as shrine score, and then the score UI is refreshed.
					int score = (int)GameManager.Instance.GetGameDifficulty () * 30;

					pm.pum.MakeCanvasMessageHud (gameObject.transform, "+" + score.ToString (), UnityEngine.Color.black, Vector3.zero);
					ScoreManager.Instance.AddScore (score, ScoreType.shrine);
					pm.pum.UpdateScoreUI (ScoreManager.Instance.GetScore ());
				}
			}
		}
	}
}
