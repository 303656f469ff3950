/*
 * Fixed GUIDs of the BLE services whose characteristics are listed in CBLECharacteristics; each
 * device call pairs one of these with a characteristic GUID.
 */
using System;

namespace IXRIRIO.BasicSerialComm.BLE
{
	public static class CBLEServices
	{
		public static readonly Guid SUS_UUID = new Guid("6E400001-B5A3-F393-E0A9-E50E24DCCA9E");
		public static readonly Guid SDIS_UUID = new Guid("fe0a566f-4643-4c99-8b6f-acbfa443030d");
		public static readonly Guid SDICS_UUID = new Guid("f0c997df-23be-47a0-a1c4-f8a87fd9cae2");
		public static readonly Guid SNIS_UUID = new Guid("ebe48a00-3e58-428c-90dd-ec9fbb03e2af");
		public static readonly Guid SNICS_UUID = new Guid("368369e8-c453-4542-a41b-ca7fcdd587d5");
	}
}
