/*
 * Swaps textures on shared materials as scenes change. Menu world materials get tree textures and
 * lightmaps picked from progress, while level object materials get the current level's atlas and
 * two background materials are loaded. StartScene_Event clears what the new scene does not use and
 * StartScene2_Event loads what it does; level-to-level moves reload nothing.
 */
using UnityEngine;

public class ResourcesManager : SingleScript<ResourcesManager>
{
	#region vars
	public Material[] worldMaterials;
	public Material[] levelObjectMaterials;

	public AudioClip Epic;
	public AudioClip Embient;
	#endregion


	public Material background { get; private set; }
	public Material background2 { get; private set; }

	private void Awake()
	{
		InitialiseInstance();

		SceneLoader.StartScene_Event += SceneLoadHandler;
        SceneLoader.StartScene2_Event += SceneLoad2Handler;
	}

	public void Load()
	{
		LoadTreeTex();
		UpdateLigthmap();
	}

	public void LoadAtlases()
	{
		// One atlas per currentLevel.Key, shared by every level object material.
		Texture atl = Resources.Load("Textures/LevObjAtl/loa_" + PlayerProfile.currentLevel.Key) as Texture;

		for (int i = 0; i < levelObjectMaterials.Length; i++)
		{
			levelObjectMaterials[i].SetTexture("_MainTex", atl);
		}
	}

	public void UnloadAtlases()
	{
		for (int i = 0; i < levelObjectMaterials.Length; i++)
		{
			levelObjectMaterials[i].SetTexture("_MainTex", null);
		}
	}

	public void LoadBacks()
	{
		string prefix = "W" + (PlayerProfile.currentLevel.Key + 1);

		// Loads only when one is missing, so a pair already held stays until UnloadBacks; Key 0
		// gives W1 and W1_2.
		if (background == null || background2 == null)
		{
			background = Resources.Load("Materials/Backs/" + prefix) as Material;
			background2 = Resources.Load("Materials/Backs/" + prefix + "_2") as Material;
		}
	}

	public void UnloadBacks()
	{
		background = null;
		background2 = null;
	}

	public void LoadTreeTex()
	{
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			worldMaterials[i].SetTexture("_MainTex", Resources.Load("Textures/Trees/" + i) as Texture);
		}
	}

	public void UnloadTreeTex()
	{
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			worldMaterials[i].SetTexture("_MainTex", null);
		}
	}

	public void UpdateLigthmap()
	{
		string[] lightmaps = new string[PlayerProfile.WORLDS_AMOUNT];

		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			// Examples for world index 0 (w1): unavailable gives unavail, none completed gives
			// avail, 3 of more than 3 completed gives w1/2, and all completed and full gives
			// w1/full.
			if (PlayerProfile.IsWorldAvailable(i))
			{
				int levelsCompleted = PlayerProfile.GetCompletedLevelsForWorld(i).Length;

				if (levelsCompleted < PlayerProfile.LEVEL_PER_WORLD_AMOUNT)
				{
					if (levelsCompleted > 0)
					{
						lightmaps[i] = "Textures/Shadows/w" + (i + 1) + "/" + (levelsCompleted - 1);

						if (i == 2)
						{//for world 2
							// World index 2 also overwrites world 1's entry from the previous
							// pass: 1 completed gives full_0, and 3 or more give full_2.
							if (levelsCompleted < 4)
							{
								lightmaps[1] = "Textures/Shadows/w2/full_" + (levelsCompleted - 1);//small back lights
							}
							else
							{
								lightmaps[1] = "Textures/Shadows/w2/full_" + 2;//full small back lights
							}
						}
					}
					else
					{
						lightmaps[i] = "Textures/Shadows/w" + (i + 1) + "/avail";
					}
				}
				else
				{
                    if (PlayerProfile.IsWorldFull(i))
                    {
                        lightmaps[i] = "Textures/Shadows/w" + (i + 1) + "/" + "full";

                        // A full world overwrites the previous world's entry with a full variant:
                        // world index 1 full sets index 0 to w1/full_w2.
                        if (i > 0)
                        {
                            lightmaps[i - 1] = "Textures/Shadows/w" + (i) + "/" + "full" + "_w" + (i + 1);
                        }
                    }
                    else
                    {
                        // All levels completed but not full uses the last completed level's file,
                        // as in the partial case.
                        lightmaps[i] = "Textures/Shadows/w" + (i + 1) + "/" + (levelsCompleted - 1);
                    }
				}
			}
			else
			{
				lightmaps[i] = "Textures/Shadows/w" + (i + 1) + "/unavail";
			}
		}

		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			worldMaterials[i].SetTexture("_LightMap", Resources.Load(lightmaps[i]) as Texture);
		}
	}

	public void UnloadLightmap()
	{
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			worldMaterials[i].SetTexture("_LightMap", null);
		}
	}

	public void SetCSLightmap(int completedWorld)
	{			
		string lightmap = "Textures/Shadows/w" + (completedWorld + 1) + "/" + 24;
		worldMaterials[completedWorld].SetTexture("_LightMap", Resources.Load(lightmap) as Texture);

		// Only completed worlds below index 4 also reset the next world to unavail.
		if (completedWorld < 4)
		{
			lightmap = "Textures/Shadows/w" + (completedWorld + 2) + "/unavail";
			worldMaterials[completedWorld + 1].SetTexture("_LightMap", Resources.Load(lightmap) as Texture);
		}
    }

	private void SceneLoadHandler(SceneType scene, SceneType prev)
	{
		if (scene == SceneType.LEVEL)
		{
			// Tree textures and lightmaps are released only when arriving from a non-level scene.
			if (prev != SceneType.LEVEL)
			{
				UnloadTreeTex();
				UnloadLightmap();
			}
		}
		else if(scene == SceneType.MENU)
		{
            // Backs and atlases are released only when returning from a level.
            if(prev == SceneType.LEVEL)
            {
                UnloadBacks();
                UnloadAtlases();
            }
		}
	}

    private void SceneLoad2Handler(SceneType scene, SceneType prev)
    {
        if (scene == SceneType.LEVEL)
        {
            if (prev != SceneType.LEVEL)
            {
                LoadAtlases();
                LoadBacks();
            }
        }
        else if (scene == SceneType.MENU)
        {
            LoadTreeTex();
            // Lightmaps are recomputed on menu entry unless worldCompleted is MOVE_N_OPEN.
            if (CSCompleteWorld.worldCompleted != OpenWorld.MOVE_N_OPEN)
            {
                UpdateLigthmap();
            }
        }
    }
}
