/*
 * Exposes a serialized BuddyBWire reference through a read-only wire property.
 */
using Rensaren.GameFrame;
using UnityEngine;

class BuddyBWireReference : GameFrameBehaviour
{
    //public API

    public BuddyBWire wire => m_wire;

    //private

    [SerializeField] BuddyBWire m_wire;
}
