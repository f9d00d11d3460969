/*
 * Es2Probe and its ES2Type let a custom component go through Easy Save. The test writes an audio
 * clip, a texture and the same GameObject twice to one memory stream. It reads them back in the
 * same order, first as a new object and then into an existing one. Record sizes must match exactly
 * for every read to line up.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Es2Probe : MonoBehaviour
{
    public int Value;
}

public sealed class ES2_Es2Probe : ES2Type
{
    public ES2_Es2Probe() : base(typeof(Es2Probe)) { }
    /// <summary>
    /// A single Int32 each way; the write and both reads must keep this width and order or later
    /// records shift.
    /// </summary>
    public override void Write(object data, ES2Writer writer) => writer.writer.Write(((Es2Probe)data).Value);
    public override object Read(ES2Reader reader) => reader.reader.ReadInt32();
    public override void Read(ES2Reader reader, object obj) => ((Es2Probe)obj).Value = reader.reader.ReadInt32();
}

public class J25_EasySaveTests
{
    [Fact]
    public void J25_EasySaveTypes()
    {
        World.Start();
        var samples = new[] { .1f, -.2f, .3f, -.4f, .5f, -.6f };
        // Three samples on two channels hold six floats, matching the samples array.
        var clip = AudioClip.Create("Theme", 3, 2, 22050, false);
        clip.SetData(samples, 0);
        var pixels = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        var tex = new Texture2D(1, 2) { filterMode = FilterMode.Point, anisoLevel = 4, wrapMode = TextureWrapMode.Mirror, mipMapBias = .5f };
        // A 1 by 2 texture in the default RGBA32 format takes 2 × 4 = 8 bytes.
        tex.LoadRawTextureData(pixels);
        var go = new GameObject("Saved", typeof(Image), typeof(Es2Probe));
        go.GetComponent<Es2Probe>().Value = 7;
        var stream = new MemoryStream();
        using (var w = new ES2Writer(stream))
        {
            w.Write(clip);
            w.Write(tex);
            w.Write(go);
            // Written twice: the first copy is read as a new object, the second into an object
            // that already exists.
            w.Write(go);
        }
        // Rewinds so the reader starts at the first record.
        stream.Position = 0;
        using var r = new ES2Reader(stream);

        var clip2 = r.Read<AudioClip>();
        var read = new float[6];
        clip2.GetData(read, 0);
        Assert.Equal(("Theme", 3, 2, 22050), (clip2.name, clip2.samples, clip2.channels, clip2.frequency));
        Assert.Equal(samples, read);
        var tex2 = r.Read<Texture2D>();
        Assert.Equal(pixels, tex2.GetRawTextureData());
        Assert.Equal((FilterMode.Point, 4, TextureWrapMode.Mirror, .5f), (tex2.filterMode, tex2.anisoLevel, tex2.wrapMode, tex2.mipMapBias));
        // Only components with an ES2Type travel; reading into an object reuses its component.
        var go2 = r.Read<GameObject>();
        Assert.Equal(7, go2.GetComponent<Es2Probe>().Value);
        Assert.Null(go2.GetComponent<Image>());
        var into = new GameObject("Into", typeof(Es2Probe));
        r.Read(ES2TypeManager.GetES2Type(typeof(GameObject)), into);
        Assert.Single(into.GetComponents<Es2Probe>());
        Assert.Equal(7, into.GetComponent<Es2Probe>().Value);
        // The reader ends at the stream's end, so the four records take up every written byte.
        Assert.Equal(stream.Length, stream.Position);
    }
}
