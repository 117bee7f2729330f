// Stand-ins for two third-party UI images, ProceduralImage and SlicedFilledImage: the callers use only an
// Image's fillAmount and color.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }
}

public class SlicedFilledImage : UnityEngine.UI.Image
{
}
