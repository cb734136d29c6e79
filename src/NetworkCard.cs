/*
 * Carries a card's suit and rank over Unity Netcode. It gives value equality on both fields, with
 * a matching hash.
 */
using JetBrains.Annotations;
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public struct NetworkCard: INetworkSerializable, IEquatable<NetworkCard>
{
    public Card.Color color;
    public Card.Value value;


    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        // Reading and writing share this method, so suit-then-rank order is the same on both ends.
        serializer.SerializeValue(ref color);
        serializer.SerializeValue(ref value);
    }

    public bool Equals(NetworkCard other)
    {
        return color == other.color &&
               value == other.value;
    }

    public override bool Equals(object obj)
    {
        return obj is NetworkCard other && Equals(other);
    }

    /// <summary>
    /// Combines the same two fields that Equals compares, so equal cards hash equally.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(color, value);
    }
}
