/*
 * Links a button to one or more ButtonTarget objects through line objects and drives them
 * according to actionType. A FIXABLE button, on first activation, runs a line animation toward
 * each target and then activates the target for good. An UNFIXABLE button keeps its lines and
 * targets on only while it is activated and turns them off once no beams remain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ButtonObject : BeamReciever {
    private const float ACTIVATION_TIME = 1.2f;
    private const float PLASHKA_LENGTH = 200.0f;

	public GameObject[] targets;
    public ActionType actionType;
    public bool isDark;
	public AnimationProxy animModel;
	public GameObject[] lamps;
	public GameObject line;

	private GameObject[] _lines;
	private ButtonTarget[] _targets;

    public override float shieldSize {
        get {
            return 50.0f;
        }
    }

	public override LevelObjectTypes objectType {
		get {
			return LevelObjectTypes.BUTTON;
		}
	}

	protected override void PreConstructObject() {
		if(lamps.Length > 0) {
			// Lights the lamp for the required color, when the button has lamps.
			lamps[(int)dependColor].SetActive(true);
		}
	}

	protected override void PostConstructObject() {
		// _lines and _targets line up by index with targets, and each target must carry a
		// ButtonTarget.
		_lines = new GameObject[targets.Length];
		_targets = new ButtonTarget[targets.Length];
		for(int i = 0; i < _targets.Length; i++) {
			_targets[i] = targets[i].GetComponent<ButtonTarget>();
		}
		for(int i = 0; i < _lines.Length; i++) {
			_targets[i].SetType(actionType);
            if(actionType == ActionType.FIXABLE) {
                Vector3 rayDistance = _targets[i].transform.position - transform.position;
                _lines[i] = Instantiate(line, transform.position, Quaternion.LookRotation(rayDistance)) as GameObject;
                // The line points at the target and is stretched by distance / 200, e.g. a target
                // 300 units away gives a z scale of 1.5. X is randomly mirrored.
                _lines[i].transform.localScale = new Vector3(UnityEngine.Random.Range(0, 2) == 0 ? -1.0f : 1.0f, 1.0f, (rayDistance).magnitude / PLASHKA_LENGTH);
            } else if(_targets[i].lineEndPoint) {
                Vector3 rayDistance = _targets[i].lineEndPoint.position - transform.position;
                _lines[i] = Instantiate(line, transform.position, Quaternion.LookRotation(rayDistance)) as GameObject;
                _lines[i].transform.localScale = new Vector3(UnityEngine.Random.Range(0, 2) == 0 ? -1.0f : 1.0f, 1.0f, (rayDistance).magnitude / PLASHKA_LENGTH);
            } else {
                // Without an end point an empty placeholder is used, so the later SetActive calls
                // on _lines[i] still work.
                _lines[i] = new GameObject("GagLine");
            }
		}
	}

    protected override void OnStartActivation() {
        if(_objectState == LevelObjectState.DEFAULT || actionType == ActionType.UNFIXABLE) {
            // Playback speed is the clip length divided by 1.2, so the clip always lasts 1.2 s; a
            // 2.4 s clip plays at speed 2.
            animModel.playClip("activation", animModel.animation["activation"].length / ACTIVATION_TIME, AnimPlayMode.FORWARD);
            SoundManager.PlaySound(this, "ObjLightUp", false);
        }
    }

	protected override void OnBreakActivation() {
        // Turns the lines and targets off only for an unfixable button with no beams left that had
        // been activated.
        if(actionType == ActionType.UNFIXABLE && _recievedBeams.Count == 0 && _objectState > LevelObjectState.DEFAULT) {
			SoundManager.StopSound(this, isDark ? "DarkButtonRay" : "ButtonRay", true);
			for(int i = 0; i < targets.Length; i++) {
				_lines[i].SetActive(false);
                _targets[i].Activate(false);
			}
		}
        if(_objectState == LevelObjectState.DEFAULT || actionType == ActionType.UNFIXABLE) {
            animModel.playClip("activation", animModel.animation["activation"].length / ACTIVATION_TIME, AnimPlayMode.REVERSE);
			SoundManager.StopSound(this, "ObjLightUp", true);
		}
	}

	public override void OnActivateFirst() {
        if(actionType == ActionType.FIXABLE) {
            AchManager.instance.UpdateAchievement("Ach" + objectType);
            for(int i = 0; i < targets.Length; i++) {
                StartCoroutine(Act(i));
            }
        }
	}

    public override void OnActivate() {
        if(actionType == ActionType.UNFIXABLE) {
            SoundManager.PlaySound(this, isDark ? "DarkButtonRay" : "ButtonRay", true);
            for(int i = 0; i < targets.Length; i++) {
                _lines[i].SetActive(true);
                _targets[i].GlowUp();
                _targets[i].Activate(true);
            }
        }
    }

    private IEnumerator Act(int i) {
        SoundManager.PlaySound(this, "BallFly", false);
        _targets[i].GlowUp();
		_lines[i].SetActive(true);

		// The FIXABLE line must carry a TextureMover. Its target is activated only after the mover
		// finishes.
		TextureMover mover = _lines[i].GetComponent<TextureMover>();
        mover.Move();
        while(mover.isActive) {
            yield return null;
        }

		_targets[i].Activate(true);
		_lines[i].SetActive(false);
	}
}
