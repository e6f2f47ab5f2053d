/*
 * Serializable save record holding one LevelInfo per level entry.
 */
using System;

[Serializable]
public struct LevelSaveModel
{
    [Serializable]
    public struct LevelInfo
    {
        public int Level;
        public bool IsPerfect;

        public float LevelPointInSec;
        public float FuncShift;
        public float FuncLength;
       
        public Assets.Scripts.UI.Difficult DifficultValue;

        /// <summary>
        /// A stored zero counts as unset: FuncShift 0 reads as 1.5, and any other value reads as
        /// itself. GetFuncLength does the same with 2.2.
        /// </summary>
        public float GetFuncShift()
        {
            return FuncShift == 0 ? 1.5f : FuncShift;
        }

        public float GetFuncLength()
        {
            return FuncLength == 0 ? 2.2f : FuncLength;
        }

        public Assets.Scripts.UI.Difficult GetDifficult()
        {
            return DifficultValue;
        }
    }

    public LevelInfo[] Levels;
}
