using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : UIBase
{
    public enum MBType
    {
        MB_OK = MBButton.Option1,
        MB_YESNO = MBButton.Option1 | MBButton.Option2,
    }

    public enum Type
    {
        OK_CANCEL = MBButton.Option1 | MBButton.Option2,
    }

    public enum MessageBoxType
    {
        MBOK = MBButton.Option1,
    }

    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtMessage;
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnOption1;
    [SerializeField] private Button _btnOption2;
    [SerializeField] private Button _btnOption3;
    [SerializeField] private Text _txtOption1;
    [SerializeField] private Text _txtOption2;
    [SerializeField] private Text _txtOption3;

    public Callback<MessageBox, MBButton> onResult;

    public static MessageBox Show(string title, string message, Enum type, params string[] options)
    {
        return Show(title, message, Convert.ToInt32(type), options);
    }

    // type: the MBButton values of the buttons shown, summed; options: the labels of Option1..3.
    public static MessageBox Show(string title, string message, int type, params string[] options)
    {
        MessageBox mb = Instantiate(Resources.Load<GameObject>("MessageBox")).GetComponent<MessageBox>();
        mb._txtTitle.text = title;
        mb._txtMessage.text = message;
        mb.SetButton(mb._btnClose, null, null, type, MBButton.Close);
        mb.SetButton(mb._btnOption1, mb._txtOption1, options, type, MBButton.Option1);
        mb.SetButton(mb._btnOption2, mb._txtOption2, options, type, MBButton.Option2);
        mb.SetButton(mb._btnOption3, mb._txtOption3, options, type, MBButton.Option3);
        return mb;
    }

    private void SetButton(Button button, Text label, string[] options, int type, MBButton id)
    {
        button.gameObject.SetActive((type & (int)id) != 0);
        button.onClick.AddListener(() => OnClickButton(id));
        int index = id == MBButton.Option1 ? 0 : (id == MBButton.Option2 ? 1 : 2);
        if (label != null && options != null && index < options.Length)
        {
            label.text = options[index];
        }
    }

    private void OnClickButton(MBButton id)
    {
        Close();
        if (onResult != null)
        {
            onResult(this, id);
        }
    }
}
