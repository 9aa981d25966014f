/*
 * Converts raw string values into typed battle fields without throwing. Numbers that fail to parse
 * become -1, and empty input becomes null or an empty array. Floats parse with the invariant
 * culture, so a dot is always the decimal mark whatever the device locale.
 */
using System.Globalization;

public static class BattleDataHelper
{
    public static int ToInt32(string value)
    {
        int nValue = -1;

        if (!int.TryParse(value, out nValue)) nValue = -1;

        return nValue;
    }

    /// <summary>
    /// Only the exact string "0" gives false. Null, empty, "false" and any other text all give
    /// true.
    /// </summary>
    public static bool ToBool(string value)
    {
        bool bValue = true;

        if (value == "0")
        {
            bValue = false;
        }

        return bValue;
    }

    /// <summary>
    /// A failed parse returns -1, so a real value of -1 cannot be told apart from bad input.
    /// AllowThousands lets "1,000.5" parse as 1000.5.
    /// </summary>
    public static float ToSingle(string value)
    {
        float fValue = -1;

        if (!float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fValue)) fValue = -1;

        return fValue;
    }

    /// <summary>
    /// An empty string becomes null, so callers can test a missing text value with a single null
    /// check.
    /// </summary>
    public static string ToString(string value)
    {
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Each bad or empty entry becomes -1 in its slot, and the array length keeps matching the
    /// comma count. For example, "3,x,5" gives [3,-1,5] and "1,,2" gives [1,-1,2].
    /// </summary>
    public static int[] ToIntArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[0];
        }

        string[] strArray = value.Split(',');

        int[] nArray = new int[strArray.Length];

        for (int i = 0; i < strArray.Length; i++)
        {
            int nValue = -1;

            if (!int.TryParse(strArray[i], out nValue)) nValue = -1;

            nArray[i] = nValue;
        }

        return nArray;
    }

    /// <summary>
    /// The value is split on commas before parsing, so thousands separators never reach TryParse.
    /// For example, "1,000" becomes [1, 0] rather than [1000].
    /// </summary>
    public static float[] ToSingleArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new float[0];
        }

        string[] strArray = value.Split(',');

        float[] fArray = new float[strArray.Length];

        for (int i = 0; i < strArray.Length; i++)
        {
            float fValue = -1;

            if (!float.TryParse(strArray[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fValue)) fValue = -1;

            fArray[i] = fValue;
        }

        return fArray;
    }
}
