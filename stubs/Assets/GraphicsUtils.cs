// Stand-in for the post-processing stack's GraphicsUtils (UnityEngine.PostProcessing): Destroy.
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
