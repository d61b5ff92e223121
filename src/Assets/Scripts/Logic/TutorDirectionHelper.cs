/*
 * Places and turns a tutorial ray hint, then plays "Left" or "Right" to show which way to turn the
 * beam, a mirror reflection or a prism toward the target. On enable it waits until the player's
 * initial beam exists, plus one frame, before Direct runs, and Update keeps the hand aimed at its
 * target.
 */
using UnityEngine;

public class TutorDirectionHelper : CustomBehaviour
{
    public Transform target;
    public Transform handHelper;
    public Transform handTarget;
    public Transform prismRotationTarget;
    public Animation rayAnimation;
    public TutorialStep tutorStep;
    public bool isMirror;
    public bool isDoubleMirror;
    public bool isPrism;

    void OnEnable()
    {
        if (Player.instance.initialBeam)
            Direct();
        else
            StartCoroutine(DirectRoutine());
    }

    System.Collections.IEnumerator DirectRoutine()
    {
        while (!Player.instance.initialBeam)
            yield return null;

        yield return null;

        Direct();
    }

    void Update()
    {
        handHelper.LookAt(handTarget.position);
    }

    private void Direct()
    {
        Vector3 targetDirection;
        Vector3 beamDirection;

        if (!isMirror && !isPrism)
        {
            transform.position = new Vector3(Player.instance.transform.position.x, transform.position.y, Player.instance.transform.position.z);

            // A zero beam direction falls back to the vector from this object to the level's
            // initial player direction marker.
            if (Player.instance.initialBeam.direction == Vector3.zero)
                beamDirection = LevelDummyHolder.instance.InitialPlayerDirection.position - transform.position;
            else
                beamDirection = Player.instance.initialBeam.direction;

            beamDirection.y = 0f;
            Quaternion rotation = transform.rotation;
            rotation.SetLookRotation(beamDirection);
            transform.rotation = rotation;

            targetDirection = target.position - Player.instance.transform.position;
        }
        else if (!isPrism)
        {
            // With isDoubleMirror the second reflection is used and the hint sits where the first
            // reflection hits; with no reflected beam there is no direction to show, so the step
            // is hidden.
            BeamObject incomingBeam = isDoubleMirror ? Player.instance.initialBeam.reflection : Player.instance.initialBeam;

            BeamObject reflectedBeam = incomingBeam.reflection;
            if (reflectedBeam == null)
            {
                tutorStep.Hide();
                return;
            }

            transform.position = new Vector3(incomingBeam.currentHitInfo.point.x, transform.position.y, incomingBeam.currentHitInfo.point.z);
            beamDirection = reflectedBeam.direction;
            beamDirection.y = 0f;
            Quaternion rotation = transform.rotation;
            rotation.SetLookRotation(beamDirection);
            transform.rotation = rotation;

            targetDirection = target.position - reflectedBeam.origin;
        }
        else
        {
            // For a prism the reference direction is the rotation target's local right axis,
            // flattened.
            beamDirection = prismRotationTarget.right;
            beamDirection.y = 0f;
            Quaternion rotation = transform.rotation;
            rotation.SetLookRotation(beamDirection);
            transform.rotation = rotation;

            targetDirection = target.position - prismRotationTarget.position;
        }

        targetDirection.y = 0f;
        // Both vectors are flat, so the sign of the cross product's y gives the side: beam (0,0,1)
        // and target (1,0,0) give y=1 and play "Right"; target (-1,0,0) gives -1 and plays "Left".
        Vector3 cross = Vector3.Cross(beamDirection, targetDirection);

        if (cross.y < 0f)
            rayAnimation.Play("Left");
        else
            rayAnimation.Play("Right");

        handHelper.LookAt(handTarget.position);
    }
}
