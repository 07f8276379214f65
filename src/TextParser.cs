/*
 * Turns one line of a text file, usually written as "name: value", into a typed value. Every
 * method first drops everything up to and including the first colon, then trims or parses what is
 * left. The int, float, bool and byte versions call the standard Parse methods, so text that does
 * not parse throws instead of returning a default. The two enum versions compare names instead and
 * fall back to NONE.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhantasmLib
{
    //Text parameter parser class. 
    public static class TextParser
    {
        //Used to parse superceeding string(s) (that can contain space) from the RCE text file
        public static string getStringFromString(string value)
        {
            // Only the first colon is removed, so "Path: C:\x" becomes "C:\x". A line with no
            // colon is returned whole, just trimmed.
            int pos = value.IndexOf(":", 0);          if (pos != -1) { value = value.Remove(0, pos + 1); };
            value = value.Trim();
            return value;
        }

        public static bool getBoolFromString(string value)
        {
            int pos = value.IndexOf(":", 0);          if (pos != -1) { value = value.Remove(0, pos + 1); };
            // bool.Parse accepts "true" or "false" in any letter case, with surrounding spaces
            // allowed, so "Active: True" gives true.
            return bool.Parse(value);
        }

        public static int getIntFromString(string value)
        {
            int pos = value.IndexOf(":", 0);        if (pos != -1) { value = value.Remove(0, pos + 1); };
            return int.Parse(value);
        }

        public static float getFloatFromString(string value)
        {
            int pos = value.IndexOf(":", 0);        if (pos != -1) { value = value.Remove(0, pos + 1); };
            return float.Parse(value);
        }

        public static byte getByteFromString(string value)
        {
            int pos = value.IndexOf(":", 0);    if (pos != -1) { value = value.Remove(0, pos + 1); };
            return byte.Parse(value);
        }


        public static PhantasmLib.LevelType getLevelTypeFromString(string value)
        {
            int pos = value.IndexOf(":", 0); if (pos != -1) { value = value.Remove(0, pos + 1); };
            value = value.Trim();
            // The match is case-sensitive, so "both" or any unknown word gives LevelType.NONE
            // without an error.
            if (value == "NONE") { return LevelType.NONE; }
            else if (value == "BOTH") { return LevelType.BOTH; }
            else if (value == "REACHFINISHBOX") { return LevelType.REACHFINISHBOX; }
            else if (value == "KILLALLENEMIES") { return LevelType.KILLALLENEMIES; }
            else { return LevelType.NONE; }
            
        }

        public static ANIMATION2D getAnimation2DFromString(string value)
        {
            int pos = value.IndexOf(":", 0);    if (pos != -1) { value = value.Remove(0, pos + 1); };
            value = value.Trim();
            // Unmatched or wrongly cased names quietly become ANIMATION2D.NONE, the same as an
            // explicit "NONE".
            if (value == "NONE") { return ANIMATION2D.NONE; }
            else if (value == "SCALE_DOWN") { return ANIMATION2D.SCALE_DOWN; }
            else if (value == "SCALE_UP") { return ANIMATION2D.SCALE_UP; }
            else if (value == "SCALE_UPDOWN") { return ANIMATION2D.SCALE_UPDOWN; }
            else if (value == "TRANSLATE_DOWN") { return ANIMATION2D.TRANSLATE_DOWN; }
            else if (value == "TRANSLATE_LEFT") { return ANIMATION2D.TRANSLATE_LEFT; }
            else if (value == "TRANSLATE_RIGHT") { return ANIMATION2D.TRANSLATE_RIGHT; }
            else if (value == "TRANSLATE_LEFTRIGHT") { return ANIMATION2D.TRANSLATE_LEFTRIGHT; }
            else if (value == "TRANSLATE_UP") { return ANIMATION2D.TRANSLATE_UP; }
            else if (value == "TRANSLATE_DOWN") { return ANIMATION2D.TRANSLATE_DOWN; }
            else if (value == "TRANSLATE_UPDOWN") { return ANIMATION2D.TRANSLATE_UPDOWN; }
            else { return ANIMATION2D.NONE; }
        }
    }
}
