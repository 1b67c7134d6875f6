/*
 * Serves one POP3 client over a connected socket, answering its commands from mail files found on
 * disk. Execute sends the greeting and then loops: it reads a CRLF-terminated line, dispatches on
 * the upper-cased first word, and writes the reply in chunks through SendData until the client
 * sends QUIT or the connection drops. The mailbox listing is built on the first STAT, RETR, DELE,
 * TOP, LIST or UIDL by scanning the message folder, and is then kept in m_Messages for the rest of
 * the session, so message numbers stay the same. DELE only marks messages; marked ones are passed
 * to their Delete method by DeleteMessages on QUIT or RSET, when deletion is allowed. Activity is
 * appended to an optional log file.
 */
using System;
using System.Text;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using Dart.PowerTCP.Sockets;
using Dart.PowerTCP.Mail;

public sealed partial class Connection
{
    /// <summary>
    /// Chunk size for SendData; each socket write carries at most 4096 bytes.
    /// </summary>
    private const int BUFFERSIZE = (16 * 256); //= 4096
    /// <summary>
    /// Text sent after "+OK " in the first line each client receives.
    /// </summary>
    private const string GREETING = "emlBridge POP Server (v3.8)";

    //GetListing vars
    private long m_BoxSize = 0;
    /// <summary>
    /// Session message list of PopMessage objects; null means no listing has been built yet, which
    /// GetListing uses to scan only once per connection.
    /// </summary>
    private System.Collections.ArrayList m_Messages = null;

    private Tcp m_Tcp = null;
    /// <summary>
    /// Reassigned and closed again on every call to ConnectionRecordToLog.
    /// </summary>
    private System.IO.StreamWriter m_logsw;
    private string m_LogFileName;

    /// <summary>
    /// Folder that GetListing scans; the constructor sets it from StartUpPath.
    /// </summary>
    private string m_MessageDir = "";
    private string m_StartUpPath = "";
    /// <summary>
    /// Wildcard pattern passed to GetFiles for each scanned folder.
    /// </summary>
    private string m_MessageFileFilter = "";
    /// <summary>
    /// When false, DeleteMessages does nothing, so DELE affects only this session's listing.
    /// </summary>
    private bool m_AllowDeleted = false;
    /// <summary>
    /// When true, UIDL reports time-based IDs instead of each message's own Uid.
    /// </summary>
    private bool m_ReReadMessages = false;
    /// <summary>
    /// When false, DoThisFile stops adding messages once the count passes 25.
    /// </summary>
    private bool m_registered = false;
    private bool m_IncludeSubFolders = false;

    private int m_Port = DefPort;
    private System.Windows.Forms.StatusBar m_statusBar1;

    /// <summary>
    /// Number of messages DoThisFile has accepted during the current scan; GetListing resets it.
    /// </summary>
    private int MessageCount;

    #region --Constructor--

    /// <summary>
    /// Only stores the settings; no socket traffic or folder scan happens until Execute runs.
    /// </summary>
    public Connection(Tcp Socket, string StartUpPath, string FileFilter, String LogFileName, bool AllowDeleted,
        bool ReReadMessages, bool registered, bool IncludeSubFolders, int Port, System.Windows.Forms.StatusBar statusBar1)
    {
        m_Tcp = Socket;

        m_StartUpPath = StartUpPath;
        m_MessageDir = StartUpPath;
        m_MessageFileFilter = FileFilter;
        m_LogFileName = LogFileName;
        m_AllowDeleted = AllowDeleted;
        m_ReReadMessages = ReReadMessages;
        m_registered = registered;
        m_IncludeSubFolders = IncludeSubFolders;
        m_Port = Port;
        m_statusBar1 = statusBar1;
    }

    #endregion

    #region --Properties--

    #region --DefPort--

    /// <summary>
    /// Standard POP3 port, used as the initial value of m_Port.
    /// </summary>
    public static int DefPort
    {
        get
        {
            return 110;
        }
    }

    #endregion

    #region --ServerName--

    public static string ServerName
    {
        get
        {
            return "emlBridge";
        }
    }

    #endregion

    #endregion

    #region --Private--

    #region --WriteLine--

    /// <summary>
    /// Appends CRLF and writes the ASCII bytes; the byte count equals Line.Length because ASCII
    /// gives one byte per character. Any write error is swallowed.
    /// </summary>
    private void StreamWriteLine(System.IO.FileStream Stream, string Line)
    {
        try
        {
            Line = Line + "\r\n";
            Stream.Write(new ASCIIEncoding().GetBytes(Line), 0, Line.Length);
        }
        catch
        {
        }
    }

    #endregion

    #region --EncryptPassword--

    private string EncryptPassword(string Password)
    {
        return Password;
    }

    #endregion

    #region --DeleteMessages--

    /// <summary>
    /// Does nothing until a listing exists, and nothing unless AllowDeleted is set; otherwise every
    /// message marked by DELE is passed to its Delete method.
    /// </summary>
    private void DeleteMessages()
    {
        if (m_Messages == null)
            return;

        if (m_AllowDeleted)
        {
            foreach (PopMessage curMessage in m_Messages)
            {
                if (curMessage.Deleted)
                {
                    curMessage.Delete();
                }
            }
        }
    }

    #endregion

    #endregion

    #region --Functions--

    #region --Execute--

    /// <summary>
    /// Runs the whole session on the caller's thread and returns when the client quits or the
    /// connection closes; an exception ends the session, closes the socket and logs the exception
    /// text.
    /// </summary>
    public void Execute()
    {
        try
        {
            //send greeting
            SendData(m_Tcp, ByteUtil.GetAsciiBytes("+OK " + GREETING + "\r\n"), BUFFERSIZE);

            //set some loop vars
            string Actual = "";
            string curLine = "";
            bool IgnoreReturn = false;
            string TransName = "";
            // Reply for the current command; every branch below assigns it before the send step.
            byte[] Response = null;

            //loop until connection closes
            while (m_Tcp.IsConnected)
            {

                //get the incoming pop command
                curLine = ReadLine(m_Tcp.GetByteLine(), "\r\n", 25, out IgnoreReturn);
                // IgnoreReturn is true only when the received bytes contained CRLF; input with no
                // terminator is answered with -ERR without being parsed.
                if (IgnoreReturn)
                {
                    // Logs the raw command with anything shaped like an IPv4 address masked.
                    ConnectionRecordToLog("Recv: " + toNoIp(curLine));
                    // ReadLine put the CRLF back on, so removing the last two characters leaves
                    // the bare command, e.g. "RETR 3\r\n" becomes "RETR 3".
                    curLine = curLine.Substring(0, curLine.Length - 2);

                    // Splits on single spaces, so "RETR  3" with two spaces gives an empty middle
                    // value and fails the Values.Length check.
                    string[] Values = curLine.Split(' ');
                    Actual = Values[0].Trim().ToUpper();
                    //Look at comman and set Response
                    switch (Actual)
                    {
                        // USER and PASS accept any single argument; no credentials are compared,
                        // and the name is only echoed back in the PASS reply.
                        case "USER":
                            //Sets the mailbox user value, which is not really used by us
                            if (Values.Length == 2)
                            {
                                TransName = Values[1];
                                Response = ByteUtil.GetAsciiBytes("+OK Remote user wainting for password\r\n");
                            }
                            else
                                Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            break;

                        case "PASS":
                            if (Values.Length == 2)
                                Response = ByteUtil.GetAsciiBytes("+OK " + TransName + "'s emlBridge is ready\r\n");
                            else
                                Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            break;

                        // Marked messages are deleted before replying; after this reply is sent,
                        // the loop closes the socket.
                        case "QUIT":
                            DeleteMessages();
                            Response = ByteUtil.GetAsciiBytes("+OK Signing off\r\n");
                            ConnectionRecordToLog("Quit");
                            break;

                        // The count includes messages already marked by DELE.
                        case "STAT":
                            //return stats on mailbox returns +OK with mailbox size and messagecount
                            GetListing();
                            Response = ByteUtil.GetAsciiBytes("+OK " + m_Messages.Count.ToString() + " " + m_BoxSize.ToString() + "\r\n");
                            ConnectionRecordToLog("+OK " + m_Messages.Count.ToString() + " " + m_BoxSize.ToString());

                            break;

                        case "RETR":
                            // The listing is built on first use, so the numbers the client saw
                            // earlier still refer to the same messages.
                            GetListing();
                            //If we get an argument, cool, otherwise if they gave us
                            //something weird, return error
                            if (Values.Length == 2)
                                Response = GetRetrResponse(GetIntegerValue(Values[1]));
                            else
                                Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            ConnectionRecordToLog("RETR");
                            break;

                        // A non-numeric argument parses to 0, which GetDeleResponse rejects with
                        // -ERR.
                        case "DELE":
                            //Mark the sent value as deleted;
                            GetListing();
                            if (Values.Length == 2)
                                Response = ByteUtil.GetAsciiBytes(GetDeleResponse(GetIntegerValue(Values[1])));
                            else
                                Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            break;

                        case "TOP":
                            //User wants message lines from a given message
                            GetListing();
                            // TOP needs exactly a message number and a line count.
                            if (Values.Length == 3)
                                //TOP has two integers it wants!
                                Response = GetTopResponse(GetIntegerValue(Values[1]), GetIntegerValue(Values[2]));
                            else
                                Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            break;

                        case "LIST":
                            //adjust for selection of value
                            GetListing();
                            // Without an argument, 0 selects the full multi-line listing; a
                            // non-numeric argument also becomes 0 and returns the full listing.
                            if (Values.Length == 2)
                                Response = ByteUtil.GetAsciiBytes(GetListResponse(GetIntegerValue(Values[1])));
                            else
                                Response = ByteUtil.GetAsciiBytes(GetListResponse(0));
                            ConnectionRecordToLog("LIST");
                            break;

                        case "UIDL":
                            //Unique ID list
                            GetListing();
                            if (Values.Length == 2)
                                Response = ByteUtil.GetAsciiBytes(GetUidlResponse(GetIntegerValue(Values[1])));
                            else
                                Response = ByteUtil.GetAsciiBytes(GetUidlResponse(0));
                            break;

                        // Calls DeleteMessages, which deletes the marked messages instead of
                        // clearing the marks, and then answers -ERR.
                        case "RSET":
                            //Unmark any delete marks on messages
                            DeleteMessages();
                            Response = ByteUtil.GetAsciiBytes("-ERR Deleting messages IS permanent\r\n");
                            ConnectionRecordToLog("emlBridge was not sent the command to reset deleted messages to non-deleted.");
                            break;

                        default:
                            //Bad syntax return error
                            Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                            break;
                    }

                }
                else
                {
                    //Same as bad syntax, error
                    Response = ByteUtil.GetAsciiBytes("-ERR Bad syntax\r\n");
                }

                //Send Response
                if (Response.Length > 0)
                {
                    SendData(m_Tcp, Response, BUFFERSIZE);
                    // If the reply does not end with LF (byte 10), a lone "\n" is sent so that the
                    // client still sees the line end.
                    if (Response[Response.Length - 1] != 10)
                        SendData(m_Tcp, ByteUtil.GetAsciiBytes("\n"), 1);
                }

                //if Quit, stop loop
                if (Actual == "QUIT")
                {
                    // The socket is closed only after the QUIT reply has been written.
                    m_Tcp.Close();
                    break;
                }
            }
        }
        catch (Exception e)
        {
            string error = e.ToString();

            // On a broken connection, closing or logging may throw as well; that exception is
            // ignored so Execute still returns.
            try
            {
                m_Tcp.Close();
                ConnectionRecordToLog(error);
            }
            catch
            {
            }
        }
    }

    #endregion

    #region --SendData--

    // Send data to client in segments so we don't suffer memory buffer errors
    public void SendData(Tcp Socket, byte[] Data, int BufferSize)
    {
        // Offset of the next unsent byte. Example: 10000 bytes with BufferSize 4096 go out as
        // 4096, then 4096, then a final 1808.
        int iPos = 0;

        while (iPos < Data.Length)
        {
            // Use the remainder of the data if it's less than BufferSize, otherwise send in BufferSize chunks
            if ((Data.Length - iPos) < BufferSize)
            {
                // We are at the end of the line, send the remainder of the data with iPos as our start index
                m_Tcp.Write(Data, iPos, Data.Length - iPos, System.Net.Sockets.SocketFlags.None);
                // Final partial chunk; setting iPos to the length ends the loop. A length that is
                // an exact multiple of BufferSize ends through the else branch with no empty
                // write.
                iPos = Data.Length;
            }
            else
            {
                // We still have a ways to go, so send a small chunk and move up where we need to start writing
                m_Tcp.Write(Data, iPos, BufferSize, System.Net.Sockets.SocketFlags.None);
                iPos += BufferSize;
            }
        }
    }

    #endregion

    #region --Mayhaps Utility Functions--

    //Simple int parser that handles NULL
    private int GetIntegerValue(string Modifier)
    {
        // Convert.ToInt32 returns 0 for a null string, and any format or overflow error also
        // yields 0, which callers treat as no such message or as a request for the whole listing.
        try
        {
            return Convert.ToInt32(Modifier);
        }
        catch
        {
            return 0;
        }
    }


    //Splits the received bytes at Token with Limit; returns the line's text with its token still on
    private string ReadLine(byte[] Line, string Token, int Limit, out bool Found)
    {
        // Only the first part is used. A second part exists only when the CRLF token was found in
        // the received bytes.
        ArrayList Parts = ByteUtil.ByteSplit(Line, Token, Limit);
        Found = (Parts.Count > 1);
        // The token is appended again when found, so Execute gets the text with CRLF restored and
        // must strip it itself.
        return Encoding.ASCII.GetString((byte[])Parts[0]) + (Found ? Token : "");
    }

    //The received line as it goes into the log, with any IPv4 address masked
    private string toNoIp(string Line)
    {
        // Any four dot-separated runs of one to three digits are replaced, without checking the
        // 0–255 range.
        return System.Text.RegularExpressions.Regex.Replace(Line, @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}", "x.x.x.x");
    }

    /// <summary>
    /// Loads one file as a PopMessage, appends it and adds its Size to m_BoxSize; a load error is
    /// logged and the file is left out of the listing.
    /// </summary>
    private void DoThisFile(string thisfile)
    {
        try
        {
            // The message is constructed before the limit check, so files past the limit are still
            // constructed before being skipped.
            PopMessage curMessage = new PopMessage(thisfile);

            if (m_registered == false)
            {
                // The check comes before the increment, so adds continue while MessageCount is 0
                // through 25. An unregistered box therefore lists at most 26 messages.
                if (MessageCount > 25)
                    return;
            }

            //Add message and increment
            m_Messages.Add(curMessage);
            this.m_BoxSize = this.m_BoxSize + curMessage.Size;
            MessageCount++;
            ConnectionRecordToLog("POP GetListing - Including " + thisfile);
        }
        catch (Exception ex)
        {
            ConnectionRecordToLog(ex.ToString());
            ConnectionRecordToLog("Problem loading " + thisfile);
        }
    }

    /// <summary>
    /// Depth-first scan: a folder's own files are added before any of its subfolders, and this
    /// order sets the message numbering.
    /// </summary>
    private void TraverseFolder(string thisDir)
    {
        DirectoryInfo thisDirInfo = new DirectoryInfo(thisDir);
        FileInfo[] fileArray = thisDirInfo.GetFiles(this.m_MessageFileFilter);
        // process all the files
        foreach (FileInfo thisfile in fileArray)
        {
            DoThisFile(thisfile.FullName);
        }

        // process all subfolders
        if (m_IncludeSubFolders == true)
        {
            DirectoryInfo[] dirArray = thisDirInfo.GetDirectories();
            foreach (DirectoryInfo thisdir in dirArray)
            {
                TraverseFolder(thisdir.FullName);
            }
        }
    }

    #endregion

    #region --GetListing--

    //Lists up all messages in the dir
    private void GetListing()
    {
        //If we have already done this, lets not do it again, ok?
        if (m_Messages != null)
            return;

        //Reset BoxSize
        m_BoxSize = 0;

        //Create new messages array
        m_Messages = new System.Collections.ArrayList();
        // Reset before the scan so that the unregistered cap counts only this listing.
        MessageCount = 0;

        ConnectionRecordToLog("POP GetListing - Scanning " + m_MessageDir + " for " + m_MessageFileFilter + " Files");


        // The order of adds here defines the 1-based message numbers that every command uses.
        TraverseFolder(m_MessageDir);

    }

    #endregion

    #region --GetResponses--

    //List xx command, xx being message of size x bytes
    // or
    // Entire box listing
    private string GetListResponse(int Index)
    {
        // Index 0 gives the full listing, while 1 to Count gives one message. The header counts
        // all messages and sizes, including deleted ones, but the body skips deleted ones. For
        // example, with three messages and number 2 deleted, the body lists 1 and 3 and then ".".
        string ResponseString;
        if ((Index > m_Messages.Count) || (Index < 0))
        {
            ResponseString = "-ERR\r\n";
            ConnectionRecordToLog("LIST - No message associated with that number.");
        }
        else if (Index > 0)
        {
            // Message numbers are 1-based, hence Index - 1.
            PopMessage curMessage = (PopMessage)m_Messages[Index - 1];
            if (curMessage.Deleted)
            {
                ResponseString = "-ERR\r\n";
                ConnectionRecordToLog("LIST - No message associated with that number.");
            }
            else
            {
                ResponseString = "+OK " + Index.ToString() + " " + curMessage.Size.ToString() + "\r\n";
                ConnectionRecordToLog("+OK " + Index.ToString() + " ");
            }
        }
        else
        {
            ResponseString = "+OK " + m_Messages.Count.ToString() + " messages (" + m_BoxSize.ToString() + " octets)\r\n";
            ConnectionRecordToLog("+OK " + m_Messages.Count.ToString() + " messages (" + m_BoxSize.ToString() + " octets)");
            for (int i = 0; i < m_Messages.Count; i++)
            {
                PopMessage curMessage = (PopMessage)m_Messages[i];
                if (curMessage.Deleted == false)
                {
                    ResponseString = ResponseString + (i + 1).ToString() + " " + curMessage.Size.ToString() + "\r\n";
                    ConnectionRecordToLog(" " + i.ToString());
                }
            }
            // A lone dot ends the multi-line reply.
            ResponseString = ResponseString + ".\r\n";
        }

        return ResponseString;
    }

    //RETR xx, command - returns full message
    private byte[] GetRetrResponse(int Index)
    {
        // Index 0 or past the end gives -ERR here, unlike LIST and UIDL, where 0 means all
        // messages.
        byte[] Response;
        if ((Index > m_Messages.Count) || (Index < 1))
        {
            Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
        }
        else
        {
            PopMessage curMessage = (PopMessage)m_Messages[Index - 1];
            if (curMessage.Deleted)
            {
                Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
            }
            else
            {
                //Try to send message
                try
                {
                    Response = ByteUtil.GetAsciiBytes("+OK " + curMessage.Size.ToString() + " octets\r\n");
                    // Dot-stuffing: each "." that follows an LF gains a second dot, so that no
                    // body line can be taken for the terminator. The size in the header is the
                    // Size before stuffing.
                    Response = ByteUtil.ByteCat(Response, ByteUtil.ByteReplace(curMessage.ToArray(), "\n.", "\n.."));
                    // Appends CRLF and then the "." terminator line, even when the message already
                    // ends with a line break.
                    Response = ByteUtil.ByteCat(Response, ByteUtil.GetAsciiBytes(("\r\n.\r\n")));
                }
                catch
                {
                    // Any failure while reading the message or building the reply becomes a single
                    // -ERR line.
                    Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
                }
            }
        }
        return Response;
    }

    // DELE xx - Deletes me some messages
    private string GetDeleResponse(int Index)
    {
        // Uses the same 1-based bounds as RETR; a number that is already marked is also rejected.
        if ((Index > m_Messages.Count) || (Index < 1))
        {
            ConnectionRecordToLog("DELE - No message associated with that number.");
            return "-ERR\r\n";
        }
        else
        {
            PopMessage curMessage = (PopMessage)m_Messages[Index - 1];
            if (curMessage.Deleted)
            {
                ConnectionRecordToLog("DELE - No message associated with that number.");
                return "-ERR\r\n";
            }
            else
                curMessage.Deleted = true;

            ConnectionRecordToLog("+OK message " + Index.ToString() + " marked for delete");

            return "+OK\r\n"; // Message deleted
        }
    }

    private byte[] GetTopResponse(int Index, int LineCount)
    {
        byte[] Response;

        // A negative count becomes 0, and GetLines receives that value as it is.
        if ((LineCount < 0))
            LineCount = 0;

        if ((Index > m_Messages.Count) || (Index < 1))
        {
            Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
        }
        else
        {
            PopMessage curMessage = (PopMessage)m_Messages[Index - 1];
            if (curMessage.Deleted)
            {
                Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
            }
            else
            {
                //Try to send message
                try
                {
                    // Unlike RETR, this header carries the message number before the size.
                    Response = ByteUtil.GetAsciiBytes("+OK " + Index.ToString() + " " + curMessage.Size.ToString() + " octets\r\n");
                    Response = ByteUtil.ByteCat(Response, ByteUtil.ByteReplace(curMessage.GetLines(LineCount), "\n.", "\n.."));
                    // Uses the string overload of ByteCat, whose copy length is the string's
                    // character count; this matches its ASCII byte count.
                    Response = ByteUtil.ByteCat(Response, ("\r\n.\r\n"));
                }
                catch
                {
                    Response = ByteUtil.GetAsciiBytes("-ERR\r\n");
                }
            }
        }
        return Response;
    }

    private string GetUidlResponse(int Index)
    {

        string ResponseString;
        if ((Index > m_Messages.Count) || (Index < 0))
        {
            ResponseString = "-ERR\r\n";
            ConnectionRecordToLog("UIDL - No message associated with that number.");
        }
        else if (Index > 0)
        {
            PopMessage curMessage = (PopMessage)m_Messages[Index - 1];
            // With ReReadMessages on, the ID is the current tick count, so every UIDL call
            // produces new IDs and a client sees the messages as new each time.
            if (m_ReReadMessages == true)
            {
                // The 10 ms pause spaces apart the tick values taken within one reply.
                System.Threading.Thread.Sleep(10);
                ResponseString = "+OK " + Index.ToString() + " " + DateTime.Now.Ticks + "\r\n";
            }
            else
                ResponseString = "+OK " + Index.ToString() + " " + curMessage.Uid + "\r\n";
            // The log always records the stored Uid, even when a tick value was sent.
            ConnectionRecordToLog("+OK " + Index.ToString() + " " + curMessage.Uid);
        }
        else
        {
            // Unlike LIST, this full listing also includes messages marked by DELE.
            ResponseString = "+OK " + m_Messages.Count.ToString() + " messages (" + m_BoxSize.ToString() + " octets)\r\n";
            for (int i = 0; i < m_Messages.Count; i++)
            {
                PopMessage curMessage = (PopMessage)m_Messages[i];
                if (m_ReReadMessages == true)
                {
                    System.Threading.Thread.Sleep(10);
                    ResponseString = ResponseString + (i + 1).ToString() + " " + DateTime.Now.Ticks + "\r\n";
                }
                else
                    ResponseString = ResponseString + (i + 1).ToString() + " " + curMessage.Uid + "\r\n";
                ConnectionRecordToLog((i + 1).ToString() + " " + curMessage.Uid);
            }
            ResponseString = ResponseString + ".\r\n";
        }

        return ResponseString;
    }

    #endregion
    #region --Log Server Actions--

    /// <summary>
    /// Opens the log in append mode for each entry and closes it again, so each line reaches the
    /// disk at once and no file handle is held between calls.
    /// </summary>
    private void ConnectionRecordToLog(string outline)
    {
        // Logging is off when the name is empty or equals the string table entry compared here.
        if (m_LogFileName == string.Empty || m_LogFileName == StringTable.GetString(2178))
        {
            return;
        }
        this.m_logsw = new System.IO.StreamWriter(this.m_LogFileName, true);
        this.m_logsw.WriteLine(outline);
        this.m_logsw.Flush();
        this.m_logsw.Close();
    }
    #endregion
    #endregion
}
