/*
 * Lists every message kind exchanged with the game server, as a protobuf enum whose numbers are
 * the values sent on the wire. The kinds cover connection setup and heartbeat, lobby and map
 * voting, in-game actions such as jumps and power-ups, results, acknowledgements, peer-to-peer
 * setup between clients, and disconnects. Peers match on the number, not the name, so both sides
 * must agree on every value.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    /// <summary>
    /// Values run from 0 to 26 with no gaps. A new kind takes the next unused number, and changing
    /// or reusing an existing number makes older clients misread it.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MessageType")]
    public enum MessageType
    {
        
        /// <summary>
        /// Zero is what a C# field of this enum type holds before it is assigned, so INVALID marks
        /// a message kind that was never set.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name=@"INVALID", Value=0)]
        INVALID = 0,
            
        [global::ProtoBuf.ProtoEnum(Name=@"CONNECT", Value=1)]
        CONNECT = 1,
            
        [global::ProtoBuf.ProtoEnum(Name=@"HEARTBEAT", Value=2)]
        HEARTBEAT = 2,
            
        [global::ProtoBuf.ProtoEnum(Name=@"LOBBY_STATE", Value=3)]
        LOBBY_STATE = 3,
            
        [global::ProtoBuf.ProtoEnum(Name=@"MAP_VOTING", Value=4)]
        MAP_VOTING = 4,
            
        [global::ProtoBuf.ProtoEnum(Name=@"GAME_STATE_CHANGE", Value=5)]
        GAME_STATE_CHANGE = 5,
            
        [global::ProtoBuf.ProtoEnum(Name=@"UPDATE_POSITION", Value=6)]
        UPDATE_POSITION = 6,
            
        [global::ProtoBuf.ProtoEnum(Name=@"JUMP", Value=7)]
        JUMP = 7,
            
        [global::ProtoBuf.ProtoEnum(Name=@"SLAM", Value=8)]
        SLAM = 8,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ROLL", Value=9)]
        ROLL = 9,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PICKUP_POWERUP", Value=10)]
        PICKUP_POWERUP = 10,
            
        [global::ProtoBuf.ProtoEnum(Name=@"CREATE_POWERUP", Value=11)]
        CREATE_POWERUP = 11,
            
        [global::ProtoBuf.ProtoEnum(Name=@"DEPLOY_POWERUP", Value=12)]
        DEPLOY_POWERUP = 12,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_HIT", Value=13)]
        PLAYER_HIT = 13,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_FINISH", Value=14)]
        PLAYER_FINISH = 14,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_ELIMINATION", Value=15)]
        PLAYER_ELIMINATION = 15,
            
        [global::ProtoBuf.ProtoEnum(Name=@"GAME_RESULT", Value=16)]
        GAME_RESULT = 16,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ACK", Value=17)]
        ACK = 17,
            
        [global::ProtoBuf.ProtoEnum(Name=@"P2P_CLIENT_INFO", Value=18)]
        P2P_CLIENT_INFO = 18,
            
        /// <summary>
        /// Values 18 to 21 handle peer-to-peer setup: sharing client info, asking to connect, and
        /// reporting that a peer or the server has been reached.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name=@"P2P_CONNECT", Value=19)]
        P2P_CONNECT = 19,
            
        [global::ProtoBuf.ProtoEnum(Name=@"P2P_CONNECTED_TO_PEER", Value=20)]
        P2P_CONNECTED_TO_PEER = 20,
            
        [global::ProtoBuf.ProtoEnum(Name=@"P2P_CONNECTED_TO_SERVER", Value=21)]
        P2P_CONNECTED_TO_SERVER = 21,
            
        [global::ProtoBuf.ProtoEnum(Name=@"DISCONNECTED", Value=22)]
        DISCONNECTED = 22,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_PASSED_CHECKPOINT", Value=23)]
        PLAYER_PASSED_CHECKPOINT = 23,
            
        [global::ProtoBuf.ProtoEnum(Name=@"PARTY_ASSEMBLY_STATE", Value=24)]
        PARTY_ASSEMBLY_STATE = 24,
            
        [global::ProtoBuf.ProtoEnum(Name=@"CLAN_TWO_VS_TO_STATS", Value=25)]
        CLAN_TWO_VS_TO_STATS = 25,
            
        /// <summary>
        /// This is the last and highest value, and it has no trailing comma, so adding a member
        /// after it needs a comma here first.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name=@"SERVER_CLOSES_CONNECTION", Value=26)]
        SERVER_CLOSES_CONNECTION = 26
    }
    
}
