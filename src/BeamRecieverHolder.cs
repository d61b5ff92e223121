/*
 * Links a collider's game object to the beam receiver it reports to.
 */
using UnityEngine;

public class BeamRecieverHolder : MonoBehaviour 
{
    public BeamReciever reciever;
}
