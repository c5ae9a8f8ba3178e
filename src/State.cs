/// <summary>
/// Base for a screen state whose hooks all do nothing by default, so subclasses override only what
/// they need. InitState and DeInitState are the fixed public entry points, and they run DoInitState
/// and DoDeInitState for the real entry into and exit from the state.
/// </summary>
public abstract class State {

    public virtual void Update() {

    }

    public virtual void FixedUpdate() {

    }

    public virtual void OnGUI() {

    }

    /// <summary>
    /// 真正意义的进入一个状态
    /// </summary>
    public virtual void DoInitState() {

    }

    /// <summary>
    /// 真正离开一个状态
    /// </summary>
    public virtual void DoDeInitState() {

    }

    public virtual void OnLoadLevel() {

    }

	public void InitState() {
        DoInitState();
    }

    public void DeInitState() {
        DoDeInitState();
    }

    public virtual void OnPauseGame() {

    }

    public virtual void OnQuitGame() {
    }

    public virtual void OnResume() { 
    
    }

    public virtual void OnBackKey() {
    
    }
}
