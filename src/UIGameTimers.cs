/*
 * Drives two countdown displays: a respawn cooldown that fills a slider from 0 to 1 while the
 * respawn button is disabled, and a restart countdown that shows whole seconds left on a panel
 * that is hidden again on each enable. Both run as coroutines that OnDisable stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameTimers : MonoBehaviour {
	public Slider cooldownSlider;
	public Button respawnButton;
	public RectTransform gameRestartCountDownPanel;
	public Text gameRestartCountDownTimer;

	private float cooldownTime;
	private float coeff;
	private float restartCoolDownTime;
	
	public void OnEnable() {
		gameRestartCountDownPanel.gameObject.SetActive(false);
	}
	
	public void StartRespawnCooldown (float cd) {
		if (cd > 0) {
			StartCoroutine(RespawnUiCooldown(cd));
		} else {
			respawnButton.interactable = true;
			cooldownSlider.value = 1;
			cooldownSlider.enabled = false;
		}
	}
 
	public void StartRestartCooldown (float cd) {
		if (cd > 0) {
			StartCoroutine(RestartUiCooldown(cd));
		}
	}
 
	IEnumerator RespawnUiCooldown(float maxCooldownTime) {
		cooldownTime = 0;
		coeff = 0;
		cooldownSlider.value = 0;
		respawnButton.interactable = false;
		cooldownSlider.enabled = true;

		while (coeff < 1) {
			cooldownTime += Time.deltaTime;
			// Time.deltaTime * 100 is 1 or more at frame times of 10 ms and above, and Mathf.Lerp
			// clamps it, so coeff then equals elapsed / maxCooldownTime; for example, 2.5 s of 5 s
			// gives 0.5. Shorter frames only move coeff part of the way toward that value.
			coeff = Mathf.Lerp(coeff, cooldownTime / maxCooldownTime, Time.deltaTime * 100);
			cooldownSlider.value = coeff;
			yield return null;
		}
		respawnButton.interactable = true;
		cooldownSlider.enabled = false;
		yield break;
	}

	IEnumerator RestartUiCooldown(float maxCooldownTime) {
		Debug.Log("IEnumerator RestartUiCooldown(float maxCooldownTime) " + maxCooldownTime);

		LocalisationManager.Initialise(gameRestartCountDownPanel.gameObject);
		gameRestartCountDownPanel.gameObject.SetActive(true);
		restartCoolDownTime = maxCooldownTime;
		int secondLeft = (System.Int32)maxCooldownTime;
		int lastSecondsLeft = 99;

		while (restartCoolDownTime > 0) {
			restartCoolDownTime -= Time.deltaTime;

			// The cast truncates, so 2.98 s left shows 2, and the text is rewritten only when that
			// whole number changes.
			secondLeft = (System.Int32)restartCoolDownTime;
			if (secondLeft != lastSecondsLeft) {
				gameRestartCountDownTimer.text = secondLeft.ToString();
				lastSecondsLeft = secondLeft;
			}
			yield return null;
		}
 		yield break;
	}

	private void OnDisable() {
		StopAllCoroutines();
	}
}
