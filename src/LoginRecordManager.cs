using UnityEngine;

// Keeps the last login record on the device (PlayerPrefs).
public class LoginRecordManager : MonoSingleton<LoginRecordManager>
{
    private const string KEY = "LoginRecord";

    public void Save(LoginRecord record)
    {
        PlayerPrefs.SetString(KEY, record.internalId);
        PlayerPrefs.Save();
    }

    public LoginRecord Load()
    {
        if (!PlayerPrefs.HasKey(KEY))
        {
            return null;
        }
        LoginRecord record = new LoginRecord();
        record.internalId = PlayerPrefs.GetString(KEY);
        return record;
    }

    public void Delete()
    {
        PlayerPrefs.DeleteKey(KEY);
        PlayerPrefs.Save();
    }
}
