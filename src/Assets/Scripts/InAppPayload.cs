/*
 * Serializable data classes for a purchase receipt (store, transaction id and payload) and for a
 * payload's json and signature, readable with JsonUtility.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class Receipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	[Serializable]
	public class Payload
	{
		public string json;
		public string signature;
	}
}
