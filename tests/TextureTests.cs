using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TextureTests
{
    static Texture2D Gradient()
    {
        var t = new Texture2D(3, 4);
        for (int x = 0; x < 3; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                t.SetPixel(x, y, new Color(x / 2f, y / 3f, 0));
            }
        }
        return t;
    }

    [Fact]
    public void FlipTextureMirrorsRowsOrColumns()
    {
        var trainer = Engine.NewPrefab("TrainerMgr").AddComponent<TrainerMgr>();
        var source = Gradient();

        var rows = trainer.FlipTexture(source);
        var columns = trainer.FlipTexture(source, false);

        Assert.Equal(source.GetPixel(1, 0), rows.GetPixel(1, 3));
        Assert.Equal(source.GetPixel(2, 1), rows.GetPixel(2, 2));
        Assert.Equal(source.GetPixel(0, 1), columns.GetPixel(2, 1));
        Assert.Equal(source.GetPixel(1, 3), columns.GetPixel(1, 3));
    }
}
