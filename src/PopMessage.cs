using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

// One message file of the mailbox
public sealed class PopMessage
{
    private string m_FileName;
    private long m_Size;
    private bool m_Deleted = false;

    #region --Constructor--

    public PopMessage(string FileName)
    {
        m_FileName = Path.GetFullPath(FileName);
        m_Size = new FileInfo(m_FileName).Length;
    }

    #endregion

    #region --Properties--

    //Octets that RETR sends
    public long Size
    {
        get
        {
            return m_Size;
        }
    }

    //Unique id for UIDL: the hex MD5 of the file's full path, the same in every session
    public string Uid
    {
        get
        {
            byte[] Hash = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(m_FileName));
            return BitConverter.ToString(Hash).Replace("-", "");
        }
    }

    public bool Deleted
    {
        get
        {
            return m_Deleted;
        }
        set
        {
            m_Deleted = value;
        }
    }

    #endregion

    #region --Functions--

    public void Delete()
    {
        File.Delete(m_FileName);
    }

    public byte[] ToArray()
    {
        return File.ReadAllBytes(m_FileName);
    }

    //The header, the blank line and the first LineCount lines of the body, without the last line's end
    public byte[] GetLines(int LineCount)
    {
        byte[] Data = ToArray();
        bool InBody = false;
        int Start = 0;
        for (int i = 0; i < Data.Length; i++)
        {
            if (Data[i] != 10)
                continue;
            if (InBody)
                LineCount--;
            else if ((i == Start) || ((i == Start + 1) && (Data[Start] == 13)))
                InBody = true;
            if (InBody && (LineCount <= 0))
                return ByteUtil.ByteTrunc(Data, ((i > 0) && (Data[i - 1] == 13)) ? i - 1 : i);
            Start = i + 1;
        }
        return Data;
    }

    #endregion
}
