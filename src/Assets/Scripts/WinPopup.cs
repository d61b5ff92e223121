/*
 * Level-complete popup: BuildGUI records the finished level with its stars and play time, hides
 * the game GUI, enables input and checks achievements. The score display is a chain of coroutines.
 * SplashStar takes a star index, and the call for the last star starts ScrollScoreForStars, while
 * Splash starts the zero-star version. Both lead to ScrollScoreForTime, then ShowTotalScore and,
 * when the score changed, the record text. CloseGUI stops all coroutines, halting the chain
 * wherever it is. The Menu, Next and Replay handlers go through ButtonReact and end in Load, which
 * hides the popup and unloads to a scene.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class WinPopup : PopupBase {
    private const float SCORE_PER_SECOND = 150;
    private const float TIME_DELAY_BTVN_ROWS = 0.5f;

    public TextMesh firstRowLeft;
    public TextMesh firstRowRight;
    public TextMesh firstRowTotal;
    public TextMesh secondRow;
    public TextMesh textRecord;
    public TextMesh textRecordBack;
    public GameObject rewardLine;
    public Animation animModel;
    public AnimationClip[] anims;
    public ParticleSystem[] particles;

    public override void BuildGUI() {
        animModel.Play("born");
        AchManager.instance.BlockShowing();
        PlayerProfile.CompleteCurLevel(StarsManager.StarsCount, GameManager.instance.playTime);
        GameGUI.instance.gameObject.SetActive(false);    
        InputManager.instance.SetEnable(true); 
        CheckStuff();
    }

    protected override void CloseGUI() {
        StopAllCoroutines();
    }

    public void OnMenu() {
        RateManager.instance.IncreaseTransitionCounter();
        ButtonReact(MenuButtonStuff, false);
    }

    public void OnNext() {
        ButtonReact(NextButtonStuff);
    }    

    public void OnReplay() {
        ButtonReact(ReplayButtonStuff);
    }

    public void SplashStar(int index) {
        // Index 0 turns on the reward line; the right text shows the running star score, so index
        // 1 gives 2 * SCORE_FOR_STAR.
        if (index == 0) rewardLine.SetActive(true);
        animModel.Play(index.ToString());
        particles[index].enableEmission = true;
        particles[index].Play();
        SoundManager.PlaySound("StarSplash", false);
        firstRowLeft.text = GameManager.instance.starsTxt;
        firstRowRight.text = ((index + 1) * ScoreManager.SCORE_FOR_STAR).ToString();
        // Only the call for the last earned star starts the score scroll.
        if (index == StarsManager.StarsCount - 1) {
            StartCoroutine(ScrollScoreForStars());     
        }
    }

    public void Splash() {
        StartCoroutine(ScrollEmptyScoreForStars());
    }

    private void ButtonReact(System.Action func, bool showAd = true) {
        func();
    }

    private void CheckStuff () {
        int world = PlayerProfile.currentLevel.Key;
        // Every level of the current world must have three stars for that world's achievement.
        if (PlayerProfile.GetAllLevelsForWorld(world).All(level => level.gotStars == 3)) {
            AchManager.instance.AchievementDone("AchAllStartWorld"+world);
        }
        BeamCounter.instance.ReportAch();
        ScoreManager.instance.UpdateScore(world);

        // MegaScore needs every world completed and every level in every world scored at 500 or
        // more; the check is skipped once the achievement is done.
        if (AchManager.instance.IsAchievementDone("AchMegaScore") == false && PlayerProfile.CompletedWorlds == PlayerProfile.WORLDS_AMOUNT) {
            bool[] haveScore = new bool[PlayerProfile.WORLDS_AMOUNT];
            // levelScores is reused for each world; the inner loop overwrites all its entries, so
            // no values carry over between worlds.
            int[] levelScores = new int[PlayerProfile.LEVEL_PER_WORLD_AMOUNT];
            for(int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
                for(int j = 0; j < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; j++) {
                    levelScores[j] = PlayerProfile.GetScoreForLevel(i, j);
                }
                haveScore[i] = levelScores.All(s => s >= 500);
            }
            if(haveScore.All(y => y)) {
                AchManager.instance.AchievementDone("AchMegaScore");
            }
        }
    }

    
    private void Load(SceneType scene) {
        PopupManager.instance.HidePopup(this);
        if(scene == SceneType.MENU) {
            // Going to the menu also passes false to EnableMainMenuOnLoad and stops the Embient
            // music before the fade.
            MainMenuManager.EnableMainMenuOnLoad(false);
            SoundManager.StopMusic("Embient");
        }
        GameManager.instance.UnloadWithFade(scene);
    }

    private void ReplayButtonStuff() {
        Load(SceneType.LEVEL);
    }

    private void MenuButtonStuff() {
        // At level index 24, if the world's completed state changed during this play, the cutscene
        // moves and opens when stars suffice and only moves otherwise. If the state did not
        // change, it moves and opens only when the stars have just become enough.
        if (PlayerProfile.currentLevel.Value == 24) {
            if (GameManager.instance.wasComleted != PlayerProfile.isCurrentWorldCompleted) {
                if (PlayerProfile.starsEnoughForCurrentWorld) {
                    CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
                } else {
                    CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
                }
            } else if (PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
                CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            }
        } else {
            // For other levels, the cutscene runs only when the world is completed and the star
            // count has just reached enough.
            if (PlayerProfile.isCurrentWorldCompleted && PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
                CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            }
        }
        Load(SceneType.MENU);
    }

    private void NextButtonStuff() {
        // Uses the same cutscene choice as MenuButtonStuff, but here level index 24 always returns
        // to the menu.
        if(PlayerProfile.currentLevel.Value == 24) {
            if(GameManager.instance.wasComleted != PlayerProfile.isCurrentWorldCompleted) {
                if(PlayerProfile.starsEnoughForCurrentWorld) {
                    CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
                } else {
                    CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
                }
            } else if(PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
                CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            }
            Load(SceneType.MENU);
        } else if(PlayerProfile.isCurrentWorldCompleted && PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
            CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            Load(SceneType.MENU);
        } else {
            // Otherwise the next level index in the same world is selected, and the level scene
            // reloads with it.
            PlayerProfile.instance.SetCurrentLevel(PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value + 1);
            Load(SceneType.LEVEL);          
        }        
    }

    IEnumerator ScrollEmptyScoreForStars() {
        rewardLine.SetActive(true);
        firstRowLeft.text = GameManager.instance.starsTxt;
        firstRowRight.text = "0";
        secondRow.text = "0";
        // With no stars, the star score stays 0 and the time scroll starts from 0 after the usual
        // delay.
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        StartCoroutine(ScrollScoreForTime(0));      
    }

    IEnumerator ScrollScoreForStars() {            
        float score = ScoreManager.GetScoreForStars(StarsManager.StarsCount);
        float curScore = score;
        yield return null;
        firstRowLeft.text = GameManager.instance.starsTxt;       
        SoundManager.PlaySound(this, "ScoreCount");
        while (true) {
            // The star score drains at 150 per second into the second row, so 300 points take 2 s.
            curScore -= (SCORE_PER_SECOND * Time.deltaTime);
            if (curScore > 0) {
                firstRowRight.text = ((int)curScore).ToString();
                secondRow.text = ((int)(score - curScore)).ToString();
                yield return null;
            }
            else {
                // The final frame writes exact values, since curScore usually goes below zero.
                firstRowRight.text = "0";
                secondRow.text = ((int)(score)).ToString();
                SoundManager.StopSound(this, "ScoreCount");
                StartCoroutine(ScrollScoreForTime((int)score));                
                break;
            }                
        }
    }

    IEnumerator ScrollScoreForTime(int scoreForStar) {            
        float time = GameManager.instance.playTime;
        float score = ScoreManager.GetScoreForTime(time, PlayerProfile.currentLevel);
        if (score > ScoreManager.TIME_SCORE_LIMIT)
            score = ScoreManager.TIME_SCORE_LIMIT;
        float starScore = scoreForStar;
        float curScore = 0;
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        firstRowLeft.text = GameManager.instance.timeTxt;      
        firstRowRight.text = time.GetTimeStringFromSeconds();
        secondRow.text = scoreForStar.ToString();
        SoundManager.PlaySound(this, "ScoreCount");
        while (true) {
            curScore += (SCORE_PER_SECOND * Time.deltaTime);
            // A score of zero or less goes straight to the final branch on the first frame, so the
            // factor never divides by zero.
            if (curScore < score) {
                // The shown time shrinks in step with the score: with 60 s and a score of 300,
                // after 1 s curScore is 150, the factor is 0.5 and the time shows 30 s.
                float factor = curScore / score;
                firstRowRight.text = (time - (time * factor)).GetTimeStringFromSeconds();
                secondRow.text = ((int)(starScore + curScore)).ToString();
                yield return null;
            }
            else {
                firstRowRight.text = "0:0";
                secondRow.text = ((int)(starScore + score)).ToString();
                SoundManager.StopSound(this, "ScoreCount");
                StartCoroutine(ShowTotalScore());
                break;
            }                
        }
    }

    IEnumerator ShowTotalScore() {
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        firstRowLeft.gameObject.SetActive(false);
        firstRowRight.gameObject.SetActive(false);
        firstRowTotal.text = GameManager.instance.totalTxt;
        SoundManager.PlaySound(this, "FinalScore", false);
        // The record text appears only when the level ended completed and ScoreHasChanged reports
        // a change for this world.
        if (GameManager.instance.cachedLevelState == LevelState.COMPLETED) {
            if(ScoreManager.instance.ScoreHasChanged(PlayerProfile.currentLevel.Key))
                StartCoroutine(DefferedShowInscription());
        }
    }

    IEnumerator DefferedShowInscription() {
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        SoundManager.PlaySound("Record");
        textRecord.text = GameManager.instance.recordTxt;
        textRecordBack.text = GameManager.instance.recordTxt;
    }    
}
