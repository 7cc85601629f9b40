/// <summary>
/// Base for ScriptableObject assets whose subclasses expose a serializable data payload. Owners are
/// added to a list that is created on first registration, and CopyDataToMaster writes the current
/// data into the given owner's LocalSettingData.
/// </summary>
public abstract class OwnedScriptableObject: UnityEngine.ScriptableObject
{
    [System.Serializable]
    public abstract class IData { }
    public abstract IData data { get; set; }

    // | Owner |
    private System.Collections.Generic.List<IScriptableObjectOwner> m_ownerList = null;
    public void CopyDataToMaster(IScriptableObjectOwner _owner) {
        _owner.LocalSettingData = data;
    }
    public void RegisterOwner(IScriptableObjectOwner _owner) {
        if (null == m_ownerList)
            m_ownerList = new System.Collections.Generic.List<IScriptableObjectOwner>();
        m_ownerList.Add(_owner);
    }
    void OnAwake() {
        m_ownerList = null;
    }

}
