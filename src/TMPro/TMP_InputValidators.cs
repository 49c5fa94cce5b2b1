/*
 * Two TextMeshPro input validators that each accept one typed character at a time. One keeps only
 * digits, and the other keeps only digits and builds a (xxx) xxx-xxxx layout as they arrive. Both
 * append to the end of the text whatever the caret position, update pos, and return 0 to reject a
 * character.
 */
using UnityEngine;

namespace TMPro
{
    #region Validator Types
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        //Allows numbers from 0 to 9
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }
            return (char)0;
        }
    }

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        //Auto-formats a set of 10 digits into (xxx) xxx-xxxx
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            //Check to make sure digit is a numeral 0 - 9
            if (ch < '0' || ch > '9') return (char)0;

            //Determine if entering a new value or modifying an existing one.
            int length = text.Length;

            // Only the pass where i equals the current length appends anything, and pos ends at
            // that last case's value, so text.Length picks the effect. Example: "(12" has length
            // 3, so typing 3 gives "(123) " with pos 6; "(123) 45" has length 8, so typing 6 gives
            // "(123) 456-" with pos 10.
            for (int i = 0; i < length + 1; i++)
            {
                // Cases 4, 5 and 9 add separators that are still missing, so "(123" followed by 4
                // becomes "(123) 4".
                switch (i)
                {
                    case 0:
                        if (i == length) text = "(" + ch;
                        pos = 2; break;
                    case 1:
                        if (i == length) text += ch;
                        pos = 2; break;
                    case 2:
                        if (i == length) text += ch;
                        pos = 3; break;
                    case 3:
                        if (i == length) text += ch + ") ";
                        pos = 6; break;
                    case 4:
                        if (i == length) text += ") " + ch;
                        pos = 7; break;
                    case 5:
                        if (i == length) text += " " + ch;
                        pos = 7; break;
                    case 6:
                        if (i == length) text += ch;
                        pos = 7; break;
                    case 7:
                        if (i == length) text += ch;
                        pos = 8; break;
                    case 8:
                        if (i == length) text += ch + "-";
                        pos = 10; break;
                    case 9:
                        if (i == length) text += "-" + ch;
                        pos = 11; break;
                    case 10:
                        if (i == length) text += ch;
                        pos = 11; break;
                    case 11:
                        if (i == length) text += ch;
                        pos = 12; break;
                    case 12:
                        if (i == length) text += ch;
                        pos = 13; break;
                    case 13:
                        if (i == length) text += ch;
                        pos = 14; break;
                }
            }

            // Once the text reaches its full 14 characters no case matches the length, so the text
            // stays as it is, pos ends at 14, and ch is still returned.
            return ch;
        }
    }
    #endregion
}
