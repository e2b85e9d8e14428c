/*
 * Pairs each reader command with its send. Every method asks ActiveRcp for a finished frame,
 * filling the address field from the passed ADRcp's Address where the frame has one, and returns
 * whatever SendBytePkt on that ADRcp reports. No state is kept here, so calls can come in any
 * order. The methods that take a card id refuse an array shorter than four bytes and return false
 * without sending anything.
 */
namespace SOLRINIX.Device.Reader.Active
{
    public class ActiveCommand
    {
        #region Report
        public static bool GetInformation(ADRcp adr)
        {
            // The information frame carries the fixed address bytes 0xFF 0xFF, so the reader's
            // Address plays no part here.
            return adr.SendBytePkt(ActiveRcp.GetInformation());
        }

        public static bool SetConfig(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(ActiveRcp.SetConfig(adr.Address, iData));
        }

        public static bool GetConfig(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.GetConfig(adr.Address));
        }

        public static bool SetSenior(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(ActiveRcp.SetSenior(adr.Address, iData));
        }

        public static bool GetSenior(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.GetSenior(adr.Address));
        }

        public static bool GetSenior(ADRcp adr, byte key)
        {
            return adr.SendBytePkt(ActiveRcp.GetSenior(adr.Address, key));
        }

        public static bool SetAddress(ADRcp adr, int address)
        {
            // The frame is addressed to the reader's current Address, while the new address goes
            // in the payload.
            return adr.SendBytePkt(ActiveRcp.SetAddress(adr.Address, address));
        }

        public static bool GetAddress(ADRcp adr)
        {
            // Like GetInformation, this query uses both address bytes 0xFF instead of the reader's
            // Address.
            return adr.SendBytePkt(ActiveRcp.GetAddress());
        }

        public static bool Reset(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.SetReset(adr.Address));
        }

        public static bool GetCardSingle(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.GetCardSingle(adr.Address));
        }

        public static bool GetCardMult(ADRcp adr, byte maxcount)
        {
            // maxcount is widened to the int count parameter and written back as one byte, so any
            // value from 0 to 255 reaches the frame unchanged.
            return adr.SendBytePkt(ActiveRcp.GetCardMult(adr.Address, maxcount));
        }

        public static bool SetCard(ADRcp adr, byte[] iCard, byte[] iPara)
        {
            if (iCard.Length < 4) return false;
            // Packs the first four card bytes big-endian, so {0x12,0x34,0x56,0x78} gives
            // 0x12345678. ActiveRcp unpacks it in the same order, so the bytes come out unchanged
            // even when the top bit makes the int negative.
            int iCard32 = (iCard[0] << 24) | (iCard[1] << 16) | (iCard[2] << 8) | iCard[3];
            // This goes out under the card-code command 0xB1, unlike SetCardPara with a card,
            // which uses the card-parameter command 0xB4.
            return adr.SendBytePkt(ActiveRcp.SetCardPara_Old(adr.Address, iCard32, iPara));
        }

        public static bool SetCardPara(ADRcp adr, byte[] iPara)
        {
            return adr.SendBytePkt(ActiveRcp.SetCardPara(adr.Address, iPara));
        }

        public static bool SetCardPara(ADRcp adr, byte[] iCard, byte[] iPara)
        {
            if (iCard.Length < 4) return false;
            int iCard32 = (iCard[0] << 24) | (iCard[1] << 16) | (iCard[2] << 8) | iCard[3];
            return adr.SendBytePkt(ActiveRcp.SetCardPara(adr.Address, iCard32, iPara));
        }

        public static bool GetCardPara(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.GetCardPara(adr.Address));
        }

        public static bool GetCardPara(ADRcp adr, byte key)
        {
            return adr.SendBytePkt(ActiveRcp.GetCardPara(adr.Address, key));
        }

        public static bool SearchCard(ADRcp adr, byte[] iCard)
        {
            if (iCard.Length < 4) return false;
            // Only a minimum length is checked; the whole array, longer ones included, is copied
            // into the search frame behind its length byte.
            return adr.SendBytePkt(ActiveRcp.SearchCard(adr.Address, iCard));
        }

        public static bool SetCardData(ADRcp adr, byte[] iCard, byte start, byte length, byte[] iData)
        {
            if (iCard.Length < 4) return false;
            return adr.SendBytePkt(ActiveRcp.SetCardData(adr.Address, iCard, start, length, iData));
        }

        public static bool GetCardData(ADRcp adr, byte[] iCard, byte start, byte length)
        {
            if (iCard.Length < 4) return false;
            return adr.SendBytePkt(ActiveRcp.GetCardData(adr.Address, iCard, start, length));
        }

        public static bool SetTcpip(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(ActiveRcp.SetTcpip(adr.Address, iData));
        }

        public static bool GetTcpip(ADRcp adr)
        {
            return adr.SendBytePkt(ActiveRcp.GetTcpip(adr.Address));
        }
        public static bool Remote(ADRcp adr, byte action)
        {
            return adr.SendBytePkt(ActiveRcp.SetRemote(adr.Address, action));
        }


        #endregion
    }
}
