/*
 * Wraps one LevelData and returns rows of tile types by line number as a list. It chooses whether
 * a line is blank or randomly coloured.
 */
using System.Collections.Generic;

public class LevelMap
{
    public enum LineType { NORMAL, LAST, EMPTY }

    public LevelData currentLevel;

    public void LoadLevel(int l)
    {
        currentLevel = LevelData.GenerateClassicLevel(l);
    }

    public List<int> GetLine(int lineNumber)
    {
        if (!currentLevel.IsInfinite && lineNumber > currentLevel.numberOfLines)
        {
            return null;
        }

        currentLevel.numberOfColors = lineNumber < 10 ? 3 : 4;

        int[] typeColumn = new int[0];
        if ((lineNumber > 0 && lineNumber % DataCenter.StaticData.WhiteLineFactor == 0) ||
             lineNumber == currentLevel.numberOfLines)
        {
            typeColumn = currentLevel.GenerateBlank(lineNumber);
        }
        else
        { 
            typeColumn = currentLevel.GenerateLine(lineNumber);
        }

        List<int> listTypeColumn = new List<int>(typeColumn.Length);
        for (int s = 0; s < typeColumn.Length; s++)
        {
            listTypeColumn.Add(typeColumn[s]);
        }

        return listTypeColumn;
    }
}
