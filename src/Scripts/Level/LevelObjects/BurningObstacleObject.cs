/*
 * Turns a colored obstacle into something that a FAT beam burns away. A burn timer is kept per
 * receiver holder and grows each frame while the beam stays. Once it passes BURST_TIME, the holder
 * is hidden and the level is asked to regenerate beams. Releasing any beam stops every running
 * burn, but the stored times stay in _burnTimes.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BurningObstacleObject : BeamReciever {
    private const float BURST_TIME = 0.03f;
	
    public ParticleSystem burnParticles;
    public GameObject[] coloredGo;
    public GameObject fakeObject;

	private Achievement _ach;
    private Dictionary<BeamRecieverHolder, float> _burnTimes = new Dictionary<BeamRecieverHolder, float>();

	public override LevelObjectTypes objectType {
		get {
			return LevelObjectTypes.BURN_OBSTACLE;
		}
	}

	protected override void PreConstructObject() {
        _ach = new Achievement("AchCloudlet", GUID);
        needShield = false;
        fakeObject.SetActive(false);
        // Shows the child matching the required color, so coloredGo must have an entry for each
        // color index.
        coloredGo[(int)dependColor].SetActive(true);
	}

	public override void StartBeam(BeamObject beam) {
		if(beam.Intensity == BeamIntensity.FAT) {
			// Burning starts only when the beam has just switched to this target. The achievement
			// below is reported on every FAT hit.
			if(beam.hasTargetChanged) {
                if(!_burnTimes.ContainsKey(beam.currentRecieverHolder)) {
                    // An existing timer is kept, so a restarted burn resumes from its stored time.
                    _burnTimes.Add(beam.currentRecieverHolder, 0);
				}
				StartCoroutine(Burst(beam.currentRecieverHolder));
				SoundManager.PlaySound(this, "Burn", true);

                if(burnParticles != null) {
					burnParticles.transform.position = beam.currentHitInfo.point;
					burnParticles.enableEmission = true;
					burnParticles.Play();
				}
			}

			_ach.ReportToAchievementManager();
		}
	}

	public override void ReleaseBeam(BeamObject beam) {
		StopAllCoroutines();

		if(beam.targetObject != this) {
			SoundManager.StopSound(this, "Burn", true);
		}
		
        if(burnParticles != null) {
			burnParticles.enableEmission = false;
		}
	}

	private IEnumerator Burst(BeamRecieverHolder beamHolder) {
		while(true) {
			if(_burnTimes.ContainsKey(beamHolder)) {
				// At 60 fps the time goes 0, about 0.017, then about 0.033, so the holder
				// disappears on the third frame.
				if(_burnTimes[beamHolder] < BURST_TIME) {
                    _burnTimes[beamHolder] += Time.deltaTime;
				} else {
                    _burnTimes.Remove(beamHolder);
					beamHolder.gameObject.SetActive(false);
					LevelDummyHolder.instance.GenerateNewBeamEvent();
					yield break;
				}

				yield return null;
			} else {
				yield break;
			}
		}
	}
}
