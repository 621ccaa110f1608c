/*
 * Carries an object through serialization by storing only the address of a GCHandle to it, so the
 * round trip works only within the same process, and each stored handle is freed only by the
 * deserializing constructor.
 */
using System;
using System.Runtime.Serialization;

namespace WelraTro.Controls
{
	[Serializable]
	public class DataContainer: ISerializable
	{
		public object Data { get; set; }
		public DataContainer(object data)
		{
			Data = data;
		}
		protected DataContainer(SerializationInfo info, StreamingContext context)
		{
			var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr((IntPtr)info.GetValue("dataAddress", typeof(IntPtr)));
			Data = handle.Target;
			handle.Free();
		}
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			IntPtr handle = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(this.Data));
			info.AddValue("dataAddress", handle);
		}
	}
}
