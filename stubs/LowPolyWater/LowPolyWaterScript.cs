// Stand-in for the LowPolyWater asset: the water keeps its material and does nothing else, prints nothing.
namespace LPWAsset
{
    public class LowPolyWaterScript : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material material;
    }
}
