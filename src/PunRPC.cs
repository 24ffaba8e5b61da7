using System;

/// <summary>
/// Attribute to mark methods which get called by RPCs (if the RPC name in Rpc-message is the method's name and the parameters are matching)
/// </summary>
/// <remarks>
/// To be able to call a method via RPC, "this" has to be the target.
/// Thus you have to call RPCs on PhotonViews, which have the same class as the owner.
/// 
/// Parameters are compared by reflection: type and order must match.
/// Current supported types are:
/// - int, float, bool, byte
/// - string
/// - int[], float[]
/// - short, PhotonPlayer, Vector3, PhotonMessageInfo, Vector2, Quaternion
/// 
/// Only compatible op- and op-response codes are usable because Unity can't use op-response, yet.
/// 
///
/// \ingroup publicApi
/// 
/// </remarks>
public class PunRPC : Attribute
{ }


/// <summary>This internal class defines codes for RPCs and associated events, used in PUN.</summary>
internal class PunEvent
{
    /// <summary>
    /// PUN's internal event codes are 200 to 211. Custom RaiseEvent codes must stay below 200 so
    /// they don't collide with these.
    /// </summary>
    public const byte RPC = 200;
    public const byte SendSerialize = 201;
    public const byte Instantiation = 202;
    public const byte CloseConnection = 203;
    public const byte Destroy = 204;
    public const byte RemoveCachedRPCs = 205;
    public const byte SendSerializeReliable = 206;
    public const byte DestroyPlayer = 207;
    public const byte AssignMaster = 208;
    public const byte OwnershipRequest = 209;
    public const byte OwnershipTransfer = 210;
    public const byte VacantViewIds = 211;
}
