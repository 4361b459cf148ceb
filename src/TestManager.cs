/*
 * In Start, wires five buttons to GPGSManager's singleton. Each button logs a label before its
 * call, so each click shows in the console.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Zentabex;

public class TestManager : MonoBehaviour
{
	[Header ("Test")]
	public Button test0;
	public Button testA;
	public Button testB;
	public Button testC;
	public Button testD;
	
	void Start () 
	{
		Debug.Log($"Test Manager Start");
		
		test0.onClick.AddListener(() =>
		{
			Debug.Log($"0");
			GPGSManager.Instance.Init();
		});
		
		testA.onClick.AddListener(() =>
		{
			Debug.Log($"A");
			GPGSManager.Instance.LoginGPGS();
		});
		
		testB.onClick.AddListener(() =>
		{
			Debug.Log($"B");
			GPGSManager.Instance.ShowLeaderBoard();
		});
		
		testC.onClick.AddListener(() =>
		{
			Debug.Log($"C");
			GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_PLACEHOLDER", 5f);
		});
		
		testD.onClick.AddListener(() =>
		{
			Debug.Log($"D");
			GPGSManager.Instance.LogoutGPGS();
		});
	}
}
