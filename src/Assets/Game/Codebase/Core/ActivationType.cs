/*
 * Activation modes numbered from 1, so a default-initialized field holds 0, which names no member.
 */
using UnityEngine;

public enum ActivationType
{
	ANIMATION_PROXY = 1,
	HALO_PROXY = 2,
	ONLY_ANIMATION = 3,
	HALO_INIT_ONLY = 4
}
