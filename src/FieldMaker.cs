/*
 * Reads stage data through FieldDataReader and, if that succeeds, returns the result of the
 * assigned Field's Reset; data is set even on failure.
 */
using UnityEngine;


namespace Torrivik.Game
{
	public class FieldMaker : MonoBehaviour
	{
		public Field field;
	
		private FieldDataReader reader = new FieldDataReader ();
	
		public bool MakeFieldFromResource(string filePath, out FieldData data)
		{
			if (!reader.ReadFieldDataFromResource (filePath, out data)) {
				return false;
			}

			return field.Reset(data);
		}

		public bool MakeFieldFromFile(string filePath, out FieldData data)
		{
			if (!reader.ReadFieldDataFromFile (filePath, out data)) {
				return false;
			}
			return field.Reset (data);
		}
	}
}
