using UnityEngine;

/// <summary>Builds a component the way a scene file holds it: fields filled first, then woken.</summary>
public static class SceneBuilding
{
    public static T Build<T>(GameObject go) where T : Component
    {
        using (Engine.Suspend())
        {
            var filler = new SceneFiller();
            return (T)filler.Add(go, typeof(T));
        }
    }
}
