/*
 * Offers UI-callable actions that change saved progress: AddMoney raises the stored money by
 * 100000, and each setter parses a float from its input field and re-saves the selected level with
 * only that one value replaced.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Repository;
using UnityEngine.UI;

public class Chit : MonoBehaviour
{
    public InputField LevelPointBySecInput;
    public InputField LevelFuncShiftInput;
    public InputField LevelFuncLengthtInput;

    private void Start()
    {

    }
    public void AddMoney()
    {
        Repository.SaveMoney(Repository.GetMoney() + 100000);
    }
    public void SetLevelPointBySec()
    {
        LevelSaveModel.LevelInfo levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        var res = System.Convert.ToSingle(LevelPointBySecInput.text);
        // A parsed zero counts as no change, so zero can't be stored through these fields; text
        // that isn't a number makes Convert.ToSingle throw before this check.
        if (res != 0)
        {
            // Every other argument is copied from the loaded levelInfo, so the save keeps those
            // values unchanged.
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, res, levelInfo.FuncShift,
                levelInfo.FuncLength, levelInfo.GetDifficult());
        }
    }

    public void SetLevelFuncShift()
    {
        LevelSaveModel.LevelInfo levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        var res = System.Convert.ToSingle(LevelFuncShiftInput.text);
        if (res != 0)
        {
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, levelInfo.LevelPointInSec, res,
                levelInfo.FuncLength, levelInfo.GetDifficult());
        }
    }

    public void SetLevelFuncLength()
    {
        LevelSaveModel.LevelInfo levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        var res = System.Convert.ToSingle(LevelFuncLengthtInput.text);
        if (res != 0)
        {
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, levelInfo.LevelPointInSec, levelInfo.FuncShift,
                res, levelInfo.GetDifficult());
        }
    }
}
