/*
 * An energy pickup that reacts to a beam. If the current level's fly is already harvested, it
 * removes itself during construction; otherwise it randomly mirrors its animation. While lit it
 * plays a "born" clip, which runs backwards if the beam breaks. On first full activation it hides
 * its model and flies a particle object to the firefly spawner. On arrival it credits energy,
 * marks the fly harvested and checks the per-world and global energy achievements, then destroys
 * itself.
 */
using System.Linq;

public class EnergyObject : BeamReciever
{
    public UnityEngine.Collider rayCastCollider;
    public UnityEngine.ParticleSystem particles;
    public AnimationProxy animProxy;
    public bool overrideEnergy;
    public int energyAmount;
    public UnityEngine.GameObject tutorToCansel;
    public UnityEngine.GameObject moveParticles;

    /// <summary>
    /// Speed in units per second for the particle flight in DefferedDeath; MoveTowards scales it by
    /// frame time, so at 60 fps each step covers about 8.3 units.
    /// </summary>
    private readonly float MOVE_SPEED = 500F;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.ENERGY; }
    }

    protected override void PreConstructObject()
    {
        if (PlayerProfile.currentLevelStatus.flyHarvested)
        {
            if (tutorToCansel != null)
            {
                UnityEngine.Object.Destroy(tutorToCansel);
            }
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            // With integer bounds Range excludes the maximum, so the result is 0 or 1, giving an
            // even chance of a mirrored animation.
            int randomNumber = UnityEngine.Random.Range(0, 2);

            if (randomNumber == 1)
            {
                animProxy.transform.localScale = new UnityEngine.Vector3(-1, 1, 1);    
            }
        }
    }

    protected override void OnStartActivation()
    {
        animProxy.playClip("born");
        SoundManager.PlaySound(this, "EnOpen");
    }

    protected override void OnBreakActivation()
    {
        animProxy.playClip("born", AnimPlayMode.REVERSE);
        SoundManager.StopSound(this, "EnOpen", true);
    }

    public override void OnDeactivate()
    {
        animProxy.playClip("idle");
    }

    public override void OnActivateFirst()
    {
        // With the collider off, raycasts no longer hit the object while its particles travel to
        // the spawner.
        rayCastCollider.enabled = false;

        particles.Play();
        animProxy.gameObject.SetActive(false);

        StartCoroutine(DefferedDeath());
    }

    private System.Collections.IEnumerator DefferedDeath()
    {
        moveParticles.SetActive(true);

        // The target is read once, so the flight heads for where the spawner stood when it began.
        UnityEngine.Vector3 target = FireflyManager.spawner.transform.position;

        // The flight ends once the particles are within 0.1 units of the target; the report and
        // destruction happen only after that.
        while ((target - moveParticles.transform.position).magnitude > 0.1F)
        {
            moveParticles.transform.position = UnityEngine.Vector3.MoveTowards(
                moveParticles.transform.position,
                target,
                UnityEngine.Time.deltaTime * MOVE_SPEED
            );

            yield return null;
        }

        ReportToFireflyManager();

        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void ReportToFireflyManager()
    {
        if (overrideEnergy)
        {
            FireflyManager.Harvest(energyAmount);
        }
        else
        {
            FireflyManager.Harvest(1);
        }

        PlayerProfile.HarvestFly();

        int worldKey = PlayerProfile.currentLevel.Key;
        var levels = PlayerProfile.GetAllLevelsForWorld(worldKey);
        // Enumerable.All returns true for an empty sequence, so a world with no levels listed
        // counts as complete.
        bool isAllLevlesCompleted = levels.All(level => level.flyHarvested);
        if (isAllLevlesCompleted)
        {
            var managerInstance = AchManager.instance;
            managerInstance.AchievementDone("AchAllEnergyWorld" + worldKey);

            // Per-world achievement keys run from "AchAllEnergyWorld0" up to WORLDS_AMOUNT-1, and
            // the global one is granted only when every one of them reports done.
            bool[] worldDone = new bool[PlayerProfile.WORLDS_AMOUNT];

            for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
            {
                worldDone[i] = managerInstance.IsAchievementDone("AchAllEnergyWorld" + i);
            }

            if (worldDone.All(b => b))
            {
                managerInstance.AchievementDone("AchAllEnergy");
            }
        }
    }
}
