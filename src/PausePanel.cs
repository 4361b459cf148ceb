/*
 * Unpauses play when the pause panel fades out, restoring time scale and flags.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
    PlayManager _pm;

    PlayManager pm
    {
        get
        {
            // Looked up once by tag, then cached.
            if (_pm == null)
            {
				_pm = GameObject.FindGameObjectWithTag ("PlayManager").GetComponent<PlayManager>();
			}
            return _pm;
        }
    }

	public void OnPausePanelFadeOut()
	{
		Time.timeScale = 1;
		pm.isGamePlaying = true;
		pm.isPaused = false;
	}
}
