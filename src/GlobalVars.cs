/*
 * Holds the chosen difficulty in one static field that any class can read.
 */
using UnityEngine;

public static class GlobalVars
{
    public enum Difficulty { Easy, Hard, AxietyRush }
    public static Difficulty difficulty;
}
