using System;
using UnityEngine;

// Deserialized Google Play receipt JSON
[Serializable]
public struct PayloadAndroid
{
    /// <summary>
    /// Field names must match the receipt JSON keys for deserialization to fill them.
    /// </summary>
    public string Json;
    public string Signature;
}
// Deserialized data structure used to capture
// Google Play or Apple App Store Local Receipt data
[Serializable]
public struct Receipt
{
    public string Store;
    public string TransactionID;
    public string Payload;
}
