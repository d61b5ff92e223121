/*
 * Acts as the level's goal. Once activated and tapped, it ends the level by hiding the game GUI
 * and input, fading in a second background and flaring its halo. It then flies each collected star
 * in turn along a curved path into starPlaces, and finally shows the win popup and flashes the
 * stars on it. The stars drawn on the bud follow StarsManager's count through an event subscribed
 * in PostConstructObject and removed in ClearOnDestroy. BlockFinish and UnblockFinish gate the
 * finishing tap.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class BudObject : BeamReciever {
    /// <summary>
    /// The peak star speed is 1.5 times the length of the first curve leg, in units per second.
    /// </summary>
    private const float SPEED_FACTOR = 1.5f;
    /// <summary>
    /// The slowest star speed, reached at the curve's midpoint, is the peak speed divided by this.
    /// </summary>
    private const float MIN_SPEED_FACTOR = 3f;
    /// <summary>
    /// This fraction of the first leg is where slowing turns into speeding up and where the next
    /// star launches.
    /// </summary>
    public const float BEZIER_FACTOR = 0.5f;
    public const float FIN_SCALE = 0.55f;
    private const float ACCELERATION = 1f;
    public event Action TapEvent;

    public HaloProxyParams finalParams;

    public AnimationProxy animModel;
    public AnimationProxy animModelGlow;
    public UnityEngine.ParticleSystem parts;
    public UnityEngine.Transform[] starPlaces;
    public GameObject[] budStars;
    public UnityEngine.ParticleSystem[] waveParts;

    private GameObject _skipHelper;
    private WinPopup _finalPopup;

    private bool _canRotate;
    private float _curSpeed = 0f;

    private bool _isRotating;
    private bool _isHastig;
    private bool _isStoping;
    private bool _canTap = true;

    public override LevelObjectTypes objectType {
        get {
            return LevelObjectTypes.BUD;
        }
    }

    protected override void PostConstructObject() {
        StarsManager.StarCountChanged_Event += StarCountChangedHandler;
        
		// Points the skip button at this object.
		LevelDummyHolder.instance.skipHelper.GetComponent<GolButton>().target = gameObject;
    }

    protected override void LateConstructObject() {
        // Rows are indexed by waveParts position and columns by the current world key. waveParts
        // may therefore hold at most two systems, and the key must be 0 to 4.
        Color32[,] cols = new Color32[,] {
            { new Color32(62, 255, 0, 125), new Color32(255, 0, 0, 125), new Color32(19, 0, 255, 150), Color.cyan, Color.magenta },
            { new Color32(167, 255, 0, 183), new Color32(62, 132, 0, 183), new Color32(0, 76, 255, 183), Color.cyan, Color.magenta }
        };
        for(int i = 0; i < waveParts.Length; i++) {
            waveParts[i].startColor = cols[i, PlayerProfile.currentLevel.Key];
        }
    }

    protected override void ClearOnDestroy() {
        StarsManager.StarCountChanged_Event -= StarCountChangedHandler;
    }

    protected override void OnStartActivation() {
        Play();
        PlaySound();
    }
    
    protected override void OnBreakActivation() {
        ReversePlay();
        StopSound();
    }

    public override void OnActivateFirst() {
        if(parts) {
            parts.Play();
        }
        
        animModelGlow.playClip("grow");

        for(int i = 0; i < 3; i++) {
            // Shows as many of the three bud stars as have been collected; budStars needs at least
            // three entries.
            budStars[i].SetActive(i < StarsManager.StarsCount);
        }

        SoundManager.PlaySound(this, "BudBzz", true);
    }

    /// <summary>
    /// From DEFAULT the bud opens; once already opened, only the glow grows.
    /// </summary>
    private void Play() {
        if(_objectState == LevelObjectState.DEFAULT) {
            animModel.playClip("activate");
            animModelGlow.playClip("born");
        } else {
            animModelGlow.playClip("grow");
        }
    }

    private void ReversePlay() {
        if(_objectState == LevelObjectState.DEFAULT) {
            animModel.playClip("activate", AnimPlayMode.REVERSE);
            animModelGlow.playClip("born", AnimPlayMode.REVERSE);
        } else {
            animModelGlow.playClip("grow", AnimPlayMode.REVERSE);
        }
    }

    private void PlaySound() {
        // Depends on enum order: every state after DEFAULT uses the looping buzz instead of the
        // one-shot open sound.
        if(objectState == LevelObjectState.DEFAULT) {
            SoundManager.PlaySound(this, "BudOpen", false);
        } else if(objectState > LevelObjectState.DEFAULT) {
            SoundManager.PlaySound(this, "BudBzz", true);
        }
    }
    
    private void StopSound() {
        if(objectState == LevelObjectState.DEFAULT) {
            SoundManager.StopSound(this, "BudOpen", true);
        } else if(objectState > LevelObjectState.DEFAULT) {
            SoundManager.StopSound(this, "BudBzz", true);
        }
    }

    public void OnTouch() {
        // TapEvent fires on every touch, whether or not the tap finishes the level.
        if(TapEvent != null)
            TapEvent();

        // _canTap makes the finish run once even if the bud is tapped again during the ending.
        if(objectState == LevelObjectState.ACTIVATED && !isFinishBlocked && _canTap) {
            _canTap = false;

            GameManager.instance.OnComplete();
            StarsManager.DepricateSet();

            if(useBatching) {
                _renderProxy.RemoveFromBatcher();
            }

            animModel.playClip("final");
            SoundManager.StopSound(this, "BudBzz", false);

            Player.instance.PlayClip(2);

            if(FireflyManager.firefly)
                FireflyManager.firefly.Disable(false);

            InputManager.instance.SetEnable(false);
            
            GameGUI.instance.gameObject.SetActive(false);

            LevelDummyHolder.instance.skipHelper.SetActive(true);

            // Finishing level 24 of a world earns that world's completion achievement.
            if(PlayerProfile.currentLevel.Value == 24) {
                AchManager.instance.AchievementDone("AchWorldCompleted" + PlayerProfile.currentLevel.Key);
            }

            WaveSplash();

			// With no stars nothing flies. SecondBack then shows the popup when its fade ends.
			if(StarsManager.StarsCount > 0) {
                StartCoroutine(BezierMove(0));
            }
        }
    }

    private void WaveSplash() {
        StartCoroutine( SecondBack(2.0f) );
        waveParts[0].Play();

        // Scales the halo by the share of the three stars collected, e.g. 2 stars give two thirds
        // of the configured size and 0 stars give 0. finalParams is changed in place.
        finalParams.fullSize *= StarsManager.StarsCount / 3.0f;
        _haloProxy.UpdateParams(finalParams);
        _haloProxy.GlowUp();
    }

    private void StarCountChangedHandler(int curCount) {
        if(objectState != LevelObjectState.DEFAULT) {
            for(int i = 0; i < 3; i++) {
                budStars[i].SetActive(i < curCount);
            }
        }
    }

    private void SkipEffects() {
        if(!GameManager.instance.isUnloading) {
            ShowPopup();

            // With no stars there is no star sequence, so the popup splashes at once.
            if(StarsManager.StarsCount == 0)
                _finalPopup.Splash();
        }
    }

    private void ShowPopup() {
        LevelDummyHolder.instance.skipHelper.SetActive(false);

        _finalPopup = (WinPopup)PopupManager.instance.ShowPopup(PopupTypes.WIN, true);
    }

    /// <summary>
    /// Final yaw per star index; with three entries, BezierMove handles at most three stars.
    /// </summary>
    public static readonly float[] FIN_STAR_ROT = { 180f, 300f, -300f };

    private IEnumerator BezierMove(int index) {
        var star = StarsManager.GetStar(index);
        star.animModel.stopPlaying();
        star.PlayTracerParticles(true);
        star.PlayFlySound();
        var startPos = star.transform.position;

        // Builds a quadratic Bezier from the star to its place. The control point sits half-way
        // along the straight line and half the distance off to one side.
        var mainDir = starPlaces[index].position - startPos;
        var dist = mainDir.magnitude;
        mainDir = mainDir.normalized;
        var centerDir = Vector3.zero - startPos;

        var helpPoint = startPos + mainDir * dist * 0.5f;

        // The side is chosen by the sign of the cross product with the direction to the world
        // origin, which decides which way the curve bows relative to the center.
        if(Vector3.Cross(mainDir, centerDir).y > 0) {
            helpPoint += Vector3.Cross(mainDir, -Vector3.up).normalized * dist * 0.5f;
        } else {
            helpPoint += Vector3.Cross(mainDir, Vector3.up).normalized * dist * 0.5f;
        }

        var firstDir = (helpPoint - startPos);
        var firstDist = firstDir.magnitude;
        firstDir = firstDir.normalized;
        var secondDir = (starPlaces[index].position - helpPoint);
        var secondDist = secondDir.magnitude;
        secondDir = secondDir.normalized;

        var firstPos = startPos;
        var secondPos = helpPoint;

        // For example, a 100-unit flight gives a first leg of about 70.7, a peak speed of about
        // 106 and a slowest speed of about 35.4.
        var maxStarSpeed = firstDist * SPEED_FACTOR;
        var minStarSpeed = maxStarSpeed / MIN_SPEED_FACTOR;

        var curSpeed = maxStarSpeed;

        // Skips one frame before moving.
        yield return null;

        var started = false;
        
        while(true) {
            firstPos += firstDir * curSpeed * Time.deltaTime;
            var factor = (firstPos - startPos).magnitude / firstDist;
            // Both legs advance by the same fraction. The star is placed between the two moving
            // points at that fraction, which traces the Bezier curve.
            secondPos = helpPoint + secondDir * secondDist * factor;

            // Speed falls linearly from peak at factor 0 to slowest at 0.5, then climbs back to
            // peak at 1.
            if(factor < BEZIER_FACTOR) {
                curSpeed = maxStarSpeed - (maxStarSpeed - minStarSpeed) * (factor * 2);
            } else {
                curSpeed = minStarSpeed + (maxStarSpeed - minStarSpeed) * (factor - BEZIER_FACTOR) * 2;
            }

			// Each star launches the next one once it is half-way along, so the flights overlap.
			if(index < StarsManager.StarsCount - 1 && factor > BEZIER_FACTOR && !started) {
				started = true;
				StartCoroutine(BezierMove(index + 1));
			}

            var curveDir = secondPos - firstPos;
            var curveDist = curveDir.magnitude;
            curveDir = curveDir.normalized;

            var scaleDif = (1.0f - FIN_SCALE) * factor;

            star.transform.position = firstPos + curveDir * curveDist * factor;
            star.haloProxy.UpdatePosition(star.transform.position);
            star.transform.rotation = Quaternion.Euler(0, FIN_STAR_ROT[index] * factor, 0);
            star.transform.localScale = Vector3.one * (1.0f - scaleDif);

            // The flight ends when the star's straight-line distance from its start passes the
            // distance to its place. It is then snapped exactly onto the place with its final yaw
            // and scale.
            if((star.transform.position - startPos).magnitude > dist) {
                star.animModel.playClip("active");
                star.transform.position = starPlaces[index].position;
                star.haloProxy.UpdatePosition(star.transform.position);
                star.transform.rotation = Quaternion.Euler(0, FIN_STAR_ROT[index], 0);
				star.transform.localScale = Vector3.one * FIN_SCALE;

                star.PlayTracerParticles(false);
                star.PlayInstSound();

				break;
			}

            yield return null;
        }

        // last bezier
        if(index == StarsManager.StarsCount - 1) {
			if(_finalPopup == null && !GameManager.instance.isUnloading) {
                ShowPopup();
            }

            if(StarsManager.StarsCount > 0) {
                StartCoroutine(StarsEffect(0));
            }
        }
    }

    private IEnumerator StarsEffect(int starIndex) {
        // Each star flashes 0.5 seconds after the previous one. The chain goes on even when the
        // popup is missing or fading; those stars are just skipped.
        yield return new WaitForSeconds(0.5f);
        if(_finalPopup != null && !_finalPopup.isInFade) {
            StarController star = StarsManager.GetStar(starIndex);
            Vector3 currentScale = star.gameObject.transform.localScale;
            // Enlarges the star by 30% on each axis when it flashes.
            star.gameObject.transform.localScale = new Vector3(currentScale.x * 1.3f, currentScale.y * 1.3f, currentScale.z * 1.3f);
            star.placeParticles.Play();
            star.animModel.stopPlaying();
            _finalPopup.SplashStar(starIndex);
        }
        if(starIndex < StarsManager.StarsCount - 1) {
            StartCoroutine(StarsEffect(starIndex + 1));
        }
    }

    private IEnumerator SecondBack(float durTime) {
        LevelDummyHolder.instance.BackgroundPlane2.gameObject.SetActive(true);

        var curTime = 0.0f;

        while(true) {
            curTime += Time.deltaTime;

            if(curTime < durTime) {
                // Fades the second background in, e.g. at 0.5 s of the 2 s fade its alpha is 0.25.
                var factor = curTime / durTime;

                LevelDummyHolder.instance.back2.material.SetColor("_Color", new Color(1, 1, 1, factor));
                
                yield return null;
            } else {
                LevelDummyHolder.instance.back2.material.SetColor("_Color", new Color(1, 1, 1, 1));

                // When no stars fly, the end of this fade is what brings up the popup.
                if(StarsManager.StarsCount == 0 && _finalPopup == null && !GameManager.instance.isUnloading) {
                    ShowPopup();
                    _finalPopup.Splash();
                }

                yield break;
            }
        }
    }

    public bool isFinishBlocked { get; private set; }

    public void BlockFinish() {
        isFinishBlocked = true;
    }

    public void UnblockFinish() {
        isFinishBlocked = false;
    }
}
