// Stand-in for Unity UI Extensions' UIParticleSystem (UnityEngine.UI.Extensions): a UI graphic for a particle system; draws nothing.
namespace UnityEngine.UI.Extensions
{
    public class UIParticleSystem : MaskableGraphic { }
}
