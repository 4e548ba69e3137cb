/*
 * Base for singletons that track a saved version number. load compares the version stored under
 * SystemSaveKey plus "SystemVersion" with the current SystemVersion and sets flags that subclasses
 * read, and save writes the current version.
 */
using UnityEngine;

using LitJson;

public abstract class MonoBehaviourSingletonVersioned<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour
{
    public abstract int SystemVersion { get; }
    protected abstract string SystemSaveKey { get; }

    protected int SystemVersionPrevious { get; private set; }
    protected bool SystemVersionChanged { get; private set; }
    protected bool SystemVersioningIsNew { get; private set; }

    private string SystemVersionSaveKey { get { return SystemSaveKey + "SystemVersion"; } }

    public virtual void load()
    {
        if (SaveSystem.has_key(this.SystemVersionSaveKey, SaveKeyType.Other))
        {
            this.SystemVersionPrevious = SaveSystem.get_int(this.SystemVersionSaveKey, this.SystemVersion);
            if (this.SystemVersionPrevious != this.SystemVersion)
                this.SystemVersionChanged = true;
        }
        else if (!Main.IsFirstSession)
            this.SystemVersioningIsNew = true;
    }

    public virtual void save()
    {
        SaveSystem.set_int(this.SystemVersionSaveKey, this.SystemVersion);
    }
}
