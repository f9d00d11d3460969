/*
 * Writes a Texture2D as a key-count byte followed by length-prefixed raw pixel bytes, filter mode,
 * aniso level, wrap mode and mip bias. The loading Read uses the count to decide how many of these
 * fields it reads, in that fixed order.
 */
using UnityEngine;

public sealed class ES2_RawTexture2D : ES2Type{
	// Constructors.
	public ES2_RawTexture2D() : base(typeof(Texture2D)){
		this.key = 17;
	}
	
	// Public methods.
	public override void Write(object data, ES2Writer writer){
		Texture2D myTexture = (Texture2D)data;
		writer.writer.Write((byte)6); // Key count.
		byte[] data2 = myTexture.GetRawTextureData(); // Get all the data from the texture.
		writer.writer.Write(data2.Length);
		writer.writer.Write(data2);
		writer.writer.Write((int)myTexture.filterMode);
		writer.writer.Write(myTexture.anisoLevel);
		writer.writer.Write((int)myTexture.wrapMode);
		writer.writer.Write(myTexture.mipMapBias);		
	}
	
	public override object Read(ES2Reader reader){
		Texture2D rawTexture = new Texture2D(0,0);
		this.Read(reader, rawTexture);
		return rawTexture;
	}
	
	/// <summary>
	/// Loop index i selects the field, so the fields must appear in the stream in the written
	/// order. A smaller count stops early and leaves the remaining settings at their defaults.
	/// </summary>
	public override void Read(ES2Reader reader, object obj){
		Texture2D texture = (Texture2D)obj;
		int count = reader.reader.ReadByte();
		for(int i=0; i<count; i++){
			switch(i){
				// The byte length is read first and then exactly that many bytes, and Apply pushes
				// the loaded data to the GPU.
				case 0:{ texture.LoadRawTextureData(reader.reader.ReadBytes(reader.reader.ReadInt32())); texture.Apply(); break; }
				case 1:{ texture.filterMode = (FilterMode)reader.reader.ReadInt32(); break; }
				case 2:{ texture.anisoLevel = reader.reader.ReadInt32(); break; }
				case 3:{ texture.wrapMode = (TextureWrapMode)reader.reader.ReadInt32(); break; }
				case 4:{ texture.mipMapBias = reader.reader.ReadSingle(); break; }
				default:{ return; }
			}	
		}		
	}
}
