/*
 * Pairs a public list of text lines with private difficulty, index, bank, class and integer score
 * fields.
 */
using System.Collections.Generic;

public class ItemRecord
{
    public List<string> Lines;
    private Difficulty difficulty;
    private int index;
    private PaperBank bank;
    private PaperClass paperClass;
    private int score;
}
