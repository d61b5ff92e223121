/*
 * Runs the firefly tutorial only when free energy is available, and otherwise removes itself and
 * re-enables input. Step names steer the flow: 7-1 waits for a firefly to appear, 7-3 moves on
 * after five seconds, and 7-4 ends once the firefly reaches the zone or times out, which restores
 * input and the spawn zone.
 */
using UnityEngine;

public class TutorialSet1_7 : TutorialSetBase
{
    private FireflyController _controller;
    private FireflySpawner _spawner;

    protected override void CustomInit()
    {
        if (FireflyManager.isFreeEnergyAvail)
        {            
            Activate();
        }
        else
        {
            Destroy(gameObject);
            InputManager.instance.SetEnable(true);
        }
    }

    protected override void OnActivateStep(TutorialStep step)
    {
        if (step.name == "Step7-1")
        {
            // Step 7-4 and LastStep reuse this spawner, so step 7-1 must run before them.
            _spawner = FindObjectOfType(typeof(FireflySpawner)) as FireflySpawner;
            _spawner.FireflyEnable_Event += FireflyCallback;            
        }
        else if (step.name == "Step7-3")
        {
            Invoke("Activate7_4", 5f);            
        }
        else if (step.name == "Step7-4")
        {
            GameGUI.instance.fireflyButton.SetActive(true);
            _spawner.MoveToZone_Event += MoveToZoneCallback;
            // _controller is set in FireflyCallback, so this needs the firefly from step 7-1.
            _controller.FireflyDisable_Event += FireflyDisableCallback;
        }
    }

    void FireflyCallback(FireflyController controller)
    {
        _spawner.FireflyEnable_Event -= FireflyCallback;
        _controller = controller;
        
        // Input is limited to the new firefly while the next step, aimed at it, shows; the button
        // and spawn zone stay off until LastStep.
        InputManager.instance.SetEnable(false, _controller);
        GameGUI.instance.fireflyButton.SetActive(false);
        _spawner.zoneCollider.enabled = false;

        _currentStep.Hide();
        ActivateStep(_currentStep.nextStep, _controller.gameObject);

        InputManager.instance.TouchEnded_Event += OnTouchEndStep2;
    }
    
    private void OnTouchEndStep2(iPhoneTouch t)
    {
        InputManager.instance.TouchEnded_Event -= OnTouchEndStep2;
    }

    void Activate7_4()
    {
        _currentStep.Hide();
        ActivateStep(_currentStep.nextStep);
    }
    
    void MoveToZoneCallback()
    {
        LastStep();
    }

    /// <summary>
    /// Only a timed destroy ends the tutorial; other disables are ignored.
    /// </summary>
    void FireflyDisableCallback(bool isTimedDestroy)
    {
        if (isTimedDestroy)
            LastStep();
    }
    
    void LastStep()
    {
        _currentStep.Hide();
        _currentStep.UnlinkEvents();
        ActivateStep(_currentStep.nextStep);
        _spawner.zoneCollider.enabled = true;
        _spawner.MoveToZone_Event -= MoveToZoneCallback;
        _controller.FireflyDisable_Event -= FireflyDisableCallback;

        InputManager.instance.SetEnable(true);

    }
}
