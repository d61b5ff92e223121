/*
 * Builds a high-score list: for each world in order it writes a header and one line per completed
 * level with its score, stops at the first world with no completed levels, then moves endGag below
 * the text.
 */
using UnityEngine;
using System.Text;

public class LevelsPopup : PopupBase
{
	public Transform endGag;
	public TextMesh tMesh;
	public TextMesh tittleMesh;

	public override void BuildGUI()
	{
		tittleMesh.text = LocaleManager.GetText("HighScores");
		
		StringBuilder stringBuilder = new StringBuilder();

		LevelStates[][] levelStates = new LevelStates[PlayerProfile.WORLDS_AMOUNT][];

		int lineCount = 0;

		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			levelStates[i] = PlayerProfile.GetCompletedLevelsForWorld(i);
			if (levelStates[i].Length == 0) break;

            stringBuilder.Append(LocaleManager.GetText(string.Format("AchWorldCompleted{0}.title", i)) + "\n");
			lineCount++;

			for (int j = 0 ; j < levelStates[i].Length; j++)
			{
				stringBuilder.Append(string.Format("{0} {1}:  {2}\n", LocaleManager.GetText("LevelName"),j + 1, PlayerProfile.GetScoreForLevel(i, j)));
				lineCount++;
			}

			stringBuilder.Append('\n');
		}

		tMesh.text = stringBuilder.ToString();
		// lineCount counts headers and level lines but not blank separators; world 0 with 3 levels
		// gives 4 lines and a z of -92.8.
		endGag.localPosition = new Vector3(0f, 50f, -23.2f * lineCount);
	}

	private void OnBack()
    {
        PopupManager.instance.HidePopup(this);
    }
}
