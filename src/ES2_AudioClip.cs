using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type{
	// Constructors.
	public ES2_AudioClip() : base(typeof(AudioClip)){
		this.key = 25;
	}
	
	// Public methods.
	public override void Write(object data, ES2Writer writer){
		AudioClip myAudioClip = (AudioClip)data;
		// The reader consumes fields by position, so name, samples, channels, frequency and data
		// must stay in this order to match the cases in Read.
		writer.writer.Write((byte)5); // Key count.
		// GetData fills interleaved samples for every channel, so 44100 stereo samples need 88200
		// floats.
		float[] data2 = new float[myAudioClip.samples * myAudioClip.channels];
		myAudioClip.GetData(data2, 0); // Get all the data from the AudioClip.
		writer.writer.Write(myAudioClip.name);
		writer.writer.Write(myAudioClip.samples); // Write number of samples from the clip. This will be used when the clip is reconstructed.
		writer.writer.Write(myAudioClip.channels);
		writer.writer.Write(myAudioClip.frequency);
		writer.Write(data2);
	}

	public override object Read(ES2Reader reader){
		// Variables.
		AudioClip clip = null;
		string name = "";
		int samples = 0;
		int channels = 0;
		int frequency = 0;
		
		// Read the data.
		int count = reader.reader.ReadByte();
		for(int i=0; i<count; i++){
			switch(i){
				case 0:{ name = reader.reader.ReadString(); break; }
				case 1:{ samples = reader.reader.ReadInt32(); break; }
				case 2:{ channels = reader.reader.ReadInt32(); break; }
				case 3:{ frequency = reader.reader.ReadInt32(); break; }
				// The clip is created only after the four header fields are read, because Create
				// needs them all.
				case 4:{ clip = AudioClip.Create(name, samples, channels, frequency, false); clip.SetData(reader.ReadArray<float>(new ES2_float()),0); break; }
				default:{ return clip; }
			}	
		}
		return clip;
	}
}
