/*
 * A singleton MonoBehaviour that reports whether an ad placement is ready and runs a coroutine
 * that freezes game time while Advertisement.isShowing is true. It then restores whatever time
 * scale was in effect before, so a slowed or paused game returns to that value rather than to 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Zentabex {

public class AdsManager : MonoBehaviour {
	private static AdsManager _instance;

	/// <summary>
	/// Finds the scene's AdsManager on first access, caches it and keeps its object alive across
	/// scene loads; later calls return the cached one.
	/// </summary>
	public static AdsManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<AdsManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	[SerializeField] public string gameId;
	public bool enableTestMode = true;

	void Awake() {
	}

	public void Init() {
		
	}
	
	public bool IsAdvertisementReady(string placement) {
		return Advertisement.IsReady(placement);
	}
	
	public void ShowAd(ShowOptions showOptions, string zone = "rewardedVideo") {
		StartCoroutine (IEShowAd (showOptions, zone));
	}
	
	IEnumerator IEShowAd(ShowOptions showOptions, string zone = "rewardedVideo") {
		float timeScaleBeforeShowAd = Time.timeScale;
		Time.timeScale = 0.0f;
		// Yielding null still resumes each frame with timeScale at 0, so the isShowing poll below
		// keeps running while the game is frozen.
		yield return null;

		while (Advertisement.isShowing) {
			yield return null;
		}

		Time.timeScale = timeScaleBeforeShowAd;
	}
}
}
