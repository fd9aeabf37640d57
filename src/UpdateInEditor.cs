/*
 * Runs in edit mode as well as play mode and forwards each Update to the overridable Update2.
 * Subclasses can also override the time sources.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpdateInEditor: MonoBehaviour
{
    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    void Update()
    {
        Update2();
    }

    protected virtual void Update2()
    {
    }

    protected virtual float GetTime()
    {
        return Time.time;
    }

    protected virtual float GetDeltaTime()
    {
        return Time.deltaTime;
    }
}
