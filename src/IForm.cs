public interface IForm
{
    string FormID { get; }
    bool isResident { get; }
    bool isPauseForm { get; }
    bool isScene { get; }

    void Initialize(string id, object userData, bool isPauseForm, bool isResident, bool isScene);
    void Open(object userData);
    void Close();
    void OnDepthChanged();
    void Pause();
    void Resume();
    void ScenePaused();
    void SceneResume();
}
