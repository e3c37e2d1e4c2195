// Stand-in for Steamworks.NET's id types, the overlay store flag and the callback structs the game listens for.
namespace Steamworks
{
    /// <summary>
    /// Unlike Steamworks.NET's CSteamID, this stub defines no == or != operator and no IsValid, so
    /// ids compare only through Equals or their ulong values.
    /// </summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public static explicit operator ulong(CSteamID id)
        {
            return id.m_SteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }

        public static explicit operator uint(AppId_t id)
        {
            return id.m_AppId;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }

        public static bool operator ==(HAuthTicket a, HAuthTicket b)
        {
            return a.m_HAuthTicket == b.m_HAuthTicket;
        }

        public static bool operator !=(HAuthTicket a, HAuthTicket b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is HAuthTicket ticket && ticket == this;
        }

        public override int GetHashCode()
        {
            return (int)m_HAuthTicket;
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
        k_EOverlayToStoreFlag_AddToCart = 1,
        k_EOverlayToStoreFlag_AddToCartAndShow = 2
    }

    /// <summary>Sent when the Steam overlay opens (m_bActive 1) or closes (0).</summary>
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    /// <summary>Sent when a DLC becomes owned and installed (after a purchase in the overlay).</summary>
    public struct DlcInstalled_t
    {
        public AppId_t m_nAppID;
    }
}
