public static class BattleDataHelper
{
    public static int ToInt32(string value)
    {
        int nValue = -1;

        int.TryParse(value, out nValue);

        return nValue;
    }

    public static bool ToBool(string value)
    {
        bool bValue = true;

        if (value == "0")
        {
            bValue = false;
        }

        return bValue;
    }

    public static float ToSingle(string value)
    {
        float fValue = -1;

        float.TryParse(value, out fValue);

        return fValue;
    }

    public static string ToString(string value)
    {
        return string.IsNullOrEmpty(value) ? null : value;
    }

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

            int.TryParse(strArray[i], out nValue);

            nArray[i] = nValue;
        }

        return nArray;
    }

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

            float.TryParse(strArray[i], out fValue);

            fArray[i] = fValue;
        }

        return fArray;
    }
}
