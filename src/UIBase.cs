using System.Collections.Generic;
using UnityEngine;

public class UIBase : MonoBehaviour, IForm
{
    private string m_FormID;
    private bool m_IsResident;
    private bool m_IsPauseForm;
    private bool m_IsScene;
    private Canvas m_Canvas;
    private List<int> m_Path = new List<int>();

    public string FormID
    {
        get { return m_FormID; }
    }

    public bool isResident
    {
        get { return m_IsResident; }
    }

    public bool isPauseForm
    {
        get { return m_IsPauseForm; }
    }

    public bool isScene
    {
        get { return m_IsScene; }
    }

    // The nearest canvas above the form, found by CalculatePath.
    public Canvas canvas
    {
        get { return m_Canvas; }
    }

    // Sibling indices from the root down to this form, found by CalculatePath.
    public List<int> path
    {
        get { return m_Path; }
    }

    public void Initialize(string id, object userData, bool isPauseForm, bool isResident, bool isScene)
    {
        m_FormID = id;
        m_IsPauseForm = isPauseForm;
        m_IsResident = isResident;
        m_IsScene = isScene;
    }

    public virtual void Open(object userData)
    {
        Show();
        Init(userData);
    }

    public virtual void Close()
    {
        if (m_IsResident)
        {
            Hide();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void Init(object userData)
    {
    }

    public virtual void OnDepthChanged()
    {
        CalculatePath();
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    public virtual void ScenePaused()
    {
    }

    public virtual void SceneResume()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void CalculatePath()
    {
        m_Canvas = GetComponentInParent<Canvas>();
        m_Path.Clear();
        for (Transform trans = transform; trans != null; trans = trans.parent)
        {
            m_Path.Insert(0, trans.GetSiblingIndex());
        }
    }

    protected virtual void OnEnable()
    {
        UIManager.instance.Active(this);
    }

    protected virtual void OnDisable()
    {
        if (UIManager.HasCreatedInstance)
        {
            UIManager.instance.Deactive(this);
        }
    }

    protected virtual void OnEscape()
    {
    }

    private void OnClickEscapeRaw()
    {
        OnEscape();
    }
}
