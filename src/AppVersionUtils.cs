// Compares dotted version numbers ("1.2.10").
public static class AppVersionUtils
{
    public static bool Lower(string version, string other)
    {
        string[] a = version.Split('.');
        string[] b = other.Split('.');
        for (int i = 0; i < a.Length || i < b.Length; i++)
        {
            int x = i < a.Length ? Number(a[i]) : 0;
            int y = i < b.Length ? Number(b[i]) : 0;
            if (x != y)
            {
                return x < y;
            }
        }
        return false;
    }

    private static int Number(string part)
    {
        int n;
        int.TryParse(part, out n);
        return n;
    }
}
