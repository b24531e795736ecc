/*
 * Holds a level's settings and produces rows of tile types from UnityEngine.Random seeded with the
 * level's seed. lastGeneratedLine tracks where the random stream stands. The next consecutive line
 * just draws width more values; a jump forward discards draws to catch up, and a jump back reseeds
 * first.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    // Properties
    public int ID;
    public int numberOfLines;
    public int width;
    public int numberOfColors;
    public int seed;

    public int twoStarRating;
    public int threeStarRating;

    //RNG
    int lastGeneratedLine = int.MaxValue;

    public bool IsInfinite
    {
        get
        {
            return numberOfLines == -1;
        }
    }

    // Initializer
    public LevelData(int levelID, int width, int lines, int colors, int seed, int two, int three)
    {
        ID = levelID;
        numberOfLines = lines;
        this.seed = seed;
        this.width = width;
        numberOfColors = colors;

        twoStarRating = two;
        threeStarRating = three;
    }

    public static LevelData GenerateClassicLevel(int levelID)
    {
        int seed = levelID;

        // -1 marks an endless level, which makes both star thresholds negative: 7 × -1 × 2 = -14
        // and 7 × -1 × 3 = -21.
        int numberOfLines = -1;
        int width = 7;

        int twoStarRating = width * numberOfLines * 2;
        int threeStarRating = width * numberOfLines * 3;

        int colours = 4;

        return new LevelData(levelID, width, numberOfLines, colours, seed, twoStarRating, threeStarRating);
    }

    //RNG
    public int[] GenerateLine(int lineNumber)
    {
        if (lineNumber != lastGeneratedLine + 1)
        {
            ResetRNG(lineNumber);
        }

        lastGeneratedLine = lineNumber;

        int[] typeColumn = new int[width];

        for (int c = 0; c < width; c++)
        {
            // The integer Range excludes its upper bound, so types run from 0 to numberOfColors -
            // 1.
            typeColumn[c] = Random.Range(0, numberOfColors);
        }

        return typeColumn;
    }

    public int[] GenerateBlank(int lineNumber)
    {
        int[] typeColumn = new int[width];

        for (int c = 0; c < width; c++)
        {
            typeColumn[c] = DataCenter.StaticData.BlankColor;
        }

        return typeColumn;
    }

    void ResetRNG(int lineNumber)
    {
        if (lastGeneratedLine >= lineNumber)
        {
            Random.InitState(seed);
            lastGeneratedLine = -1;
        }

        while (lastGeneratedLine < lineNumber-1)
        {
            for (int c = 0; c < width; c++)
            {
                // Draws width values per skipped line, the same count GenerateLine draws per line.
                _ = Random.value;
            }
            lastGeneratedLine++;
        }
    }
}
