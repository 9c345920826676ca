using UnityEngine;
using UnityEngine.SceneManagement;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// Data that lives across scenes, the difficulty tier of each score, and the start of a game.
/// </summary>
public class GameDataManager : SyncObject<GameDataManager> {

    public enum GateType {
        VeryEasy,
        Easy,
        Medium,
        Hard,
        VeryHard,
        RareMedium,
        RareHard,
        VC,
        VC2
    }

    public bool highScoreReached;
    public bool secodLifeAvailable;
    public int startSkinIndex;

    public GameDataManager() {
        SpikeSelectionScript.GameStartEvent += GameStart;
    }

    void GameStart() {
        SceneManager.LoadScene("GameScene");
    }

    public bool ShowTutorial() {
        return ExtendedPlayerPrefs.GetInt("HighScore", 0) == 0;
    }

    /// <summary>
    /// Every fifth score is a skull turn (VC2 on every tenth); from Medium on one turn in five is
    /// rare.
    /// </summary>
    public GateType GetGateTypeForScore(int score) {

        if (score > 0 && score % 10 == 0) {
            return GateType.VC2;
        }
        if (score > 0 && score % 5 == 0) {
            return GateType.VC;
        }

        if (score < 3) {
            return GateType.VeryEasy;
        }
        if (score < 10) {
            return GateType.Easy;
        }

        bool rare = Random.Range(0, 5) == 0;
        if (score < 20) {
            return rare ? GateType.RareMedium : GateType.Medium;
        }
        if (score < 35) {
            return rare ? GateType.RareHard : GateType.Hard;
        }
        return rare ? GateType.RareHard : GateType.VeryHard;
    }
}
