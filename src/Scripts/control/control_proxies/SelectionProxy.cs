/*
 * Shows and hides selection feedback for a control. SetUp must run first: it records the control
 * type, creates a halo for every type but STATIC, and subscribes to level completion. Select grows
 * the halo, enables the selector object and particles for that type, and plays a sound; Deselect
 * shrinks the halo and hides the selector again.
 */
using UnityEngine;

public class SelectionProxy :CustomBehaviour 
{
    public ParticleSystem selectionParticles;
    public ParticleSystem staticParticles;
    public GameObject[] selectors;

    private ControlType _currentControl;

    public float selectedDelta = 0.3f;

    private bool _needSelector;
    /// <summary>
    /// Static, so shared by all instances. Every SetUp call sets it, and the next Select on any
    /// non-static control plays no sound and clears it.
    /// </summary>
    private static bool _firstLevelClick;

    private RectangularRenderNode _halo;

    public void SetUp(ControlType currentControl, bool needSelector)
    {
        _firstLevelClick = true;

        _needSelector = needSelector;
        _currentControl = currentControl;
        if (_currentControl != ControlType.STATIC)
        {
            _halo = new RectangularRenderNode(transform.position);
            _halo.SetSize(0.0f);
        }
        GameManager.instance.LevelComplete_Event += LevelCompleteHandler;
    }

    public void Select()
    {
        if (_needSelector)
        {
            if (_currentControl != ControlType.STATIC)
            {
                _halo.SetSize(150.0f);
                // selectors is indexed by the ControlType value, so it needs an entry at each used
                // type's index, STATIC included, since Deselect also indexes it.
                selectors[(int)_currentControl].SetActive(true);
                selectionParticles.enableEmission = true;
                selectionParticles.Play();

                if (!_firstLevelClick)
                {
                    SoundManager.PlaySound(this, "Select", false);
                }
                else
                {
                    _firstLevelClick = !_firstLevelClick;
                }
            }
            else
            {
                staticParticles.enableEmission = true;
                staticParticles.Play();
                SoundManager.PlaySound(this, "StaticPoo", false);
            }
        }
    }

    public void Deselect()
    {
        if (_halo != null)
        {
            _halo.SetSize(0.0f);
        }
        selectors[(int)_currentControl].SetActive(false);

    }

    public void SetRotationTo(Vector3 direction)
    {
        transform.rotation = Quaternion.LookRotation(direction);
    }

    /// <summary>
    /// _halo exists only after SetUp with a non-STATIC type.
    /// </summary>
    public void UpdateHaloPosition()
    {
        _halo.SetPosition(transform.position);
    }

    /// <summary>
    /// STATIC and TELEPORTATION controls keep their selection state when the level ends.
    /// </summary>
    private void LevelCompleteHandler()
    {
        if (_currentControl != ControlType.STATIC && _currentControl != ControlType.TELEPORTATION)
        {
            Deselect();
        }
    }
}
