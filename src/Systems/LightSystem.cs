using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

using UnityEngine;

/// <summary>
/// The light system listens for MynosActionType.SetLight and sets the colour and intensity of the entity's light.
/// </summary>
public class LightSystem : MynosSystem
{
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        game.EventManager.RegisterListener(MynosActionType.SetLight, OnSetLight);
    }

    private void OnSetLight(MynosEvent e)
    {
        LightData data = (LightData)e.EventData;
        // The first Light on the entity itself or its children is used; the entity must exist and
        // carry a Light, or the following lines fail.
        Light light = Game.EntitySystem.GetEntity(data.EntityId).GetComponentInChildren<Light>();
        light.color = new Color(data.ColorR, data.ColorG, data.ColorB, data.ColorA);
        light.intensity = data.Intensity;
    }
}
