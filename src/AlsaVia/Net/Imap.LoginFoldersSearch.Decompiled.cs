/*
 * Implements the login, update-waiting, folder and message commands of an IMAP client connection.
 * Most public methods check their arguments and hand off to a private worker that runs between
 * method_12 and method_13, passes any exception to method_23 and rethrows it. Commands are sent
 * through SendCommand, SendCommandSafely, or BuildCommand with ReadResponse, and each ReadResponse
 * result is passed to method_25 before it is used further. Shared state includes
 * authenticationMethods for choosing a login mechanism, and the serverExtensions and
 * clientExtensions masks that switch between command variants. selectedFolder must be set before
 * the checkpoint, expunge and fetch workers will run.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Text;
using AlsaVia;
using AlsaVia.Security;

namespace AlsaVia.Net;

public partial class Imap : NetConnection
{
  /// <summary>
  /// Runs a SASL AUTHENTICATE exchange for NTLM or GSSAPI through SSPI and returns the server's
  /// last response. Tokens from SspiAuthentication go to the server as base64 lines, and the
  /// server's base64 challenges are fed back into the next GetNextMessage call.
  /// </summary>
  private ImapResponse AuthenticateWithSspi(
    ImapAuthentication method,
    string userName,
    string password,
    GssApiProvider provider)
  {
    // This check comes before anything is logged or sent, so a rejected call leaves the connection
    // untouched.
    if (CultureInfos.Boolean_0)
      throw new ImapException("SSPI authentication is not supported on non-Windows systems.", ImapExceptionStatus.OperationFailure);
    this.method_11(LogLevel.Info, "Info", "Attempting {0} authentication.", method.ToString().ToUpper(CultureInfo.InvariantCulture));
    // Declared outside the try block so that the finally block can dispose whatever context was
    // created, even when a later step throws.
    SspiAuthentication sspiAuthentication = (SspiAuthentication) null;
    try
    {
      string mechanism;
      if (method == ImapAuthentication.Ntlm)
      {
        // With the NTLM method any provider argument is ignored and the given credentials are used
        // directly. No target is set beyond ServerName, and no connection or integrity
        // requirements are requested.
        sspiAuthentication = new SspiAuthentication("NTLM", SspiDataRepresentation.Native, this.ServerName, SspiRequirements.None, userName, password, (string) null);
        mechanism = "NTLM";
      }
      else
      {
        // When no provider is passed, a Negotiate provider is built from the given credentials.
        // Its parameters then replace userName and password, so a supplied provider's values take
        // precedence over the arguments.
        if (provider == null)
          provider = GssApiProvider.GetSspiProvider("Negotiate", (string) null, userName, password, (string) null);
        string package = provider.GetParameter(0) as string;
        string targetName = provider.GetParameter(1) as string;
        userName = provider.GetParameter(2) as string;
        password = provider.GetParameter(3) as string;
        string domain = provider.GetParameter(4) as string;
        // A service target name is built only when the provider gave none and the package is not
        // NTLM. The prefix depends on whether enum102_0 equals ConnectionPhase.Login.
        if (targetName == null && package != "NTLM")
          targetName = this.enum102_0 != ConnectionPhase.Login ? "imap/" + this.ServerName : "smtp/" + this.ServerName;
        sspiAuthentication = new SspiAuthentication(package, SspiDataRepresentation.Network, targetName, SspiRequirements.Connection | SspiRequirements.Integrity, userName, password, domain);
        mechanism = "GSSAPI";
      }
      string commandID = (string) null;
      string command = (string) null;
      byte[] bytes = (byte[]) null;
      bool finished;
      ImapResponse imapResponse;
      // The loop ends only when the SSPI context reports finished after a token has been sent.
      // Each earlier pass reads one server challenge and decodes it into bytes for the next pass.
      while (true)
      {
        // On the first pass bytes is null, so this yields the initial client token. It is computed
        // before AUTHENTICATE is sent, so an SSPI failure occurs before any command reaches the
        // server.
        byte[] message = sspiAuthentication.GetNextMessage(bytes, out finished);
        // The mechanism is cleared after the first use, so AUTHENTICATE is sent exactly once.
        // commandID and command are kept for all later reads of the same exchange.
        if (mechanism != null)
        {
          commandID = "AUTHENTICATE";
          command = this.BuildCommand(commandID, new object[1]{ (object) mechanism });
          imapResponse = this.ReadResponse(commandID, ExpungeMode.Always, command, false);
          this.method_25(commandID, imapResponse);
          mechanism = (string) null;
        }
        // When the context has no token to send, an empty line is sent so that the server's
        // continuation still gets an answer.
        if (message != null)
          this.SendLine(Convert.ToBase64String(message, 0, message.Length));
        else
          this.SendLine("");
        if (finished)
          break;
        imapResponse = this.ReadResponse(commandID, ExpungeMode.Always, command, false);
        this.method_25(commandID, imapResponse);
        // The challenge text in the response description is base64. If it is not valid base64,
        // Convert.FromBase64String throws and the finally block disposes the context.
        bytes = Convert.FromBase64String(imapResponse.Description);
      }
      // The response that follows the final token is read with ExpungeMode.Manual. Every other
      // read in this method uses Always or Never.
      imapResponse = this.ReadResponse(commandID, ExpungeMode.Manual, command, false);
      this.method_25(commandID, imapResponse);
      // When Kind is not 0, the server has sent one more wrapped challenge. It is unwrapped, a
      // fixed four-byte reply is wrapped and sent back, and the server's answer to that becomes
      // the returned response.
      if (imapResponse.Kind != 0)
      {
        bytes = Convert.FromBase64String(imapResponse.Description);
        int sequenceNumber;
        sspiAuthentication.Unwrap(bytes, out sequenceNumber);
        byte[] reply = new byte[4]{ (byte) 1, (byte) 0, (byte) 0, (byte) 0 };
        byte[] buffer = sspiAuthentication.Wrap(reply, -2147483647, out finished);
        this.SendLine(Convert.ToBase64String(buffer, 0, buffer.Length));
        imapResponse = this.ReadResponse(commandID, ExpungeMode.Never, command, false);
        this.method_25(commandID, imapResponse);
      }
      return imapResponse;
    }
    finally
    {
      // The null-conditional call covers the case where the constructor threw, because
      // sspiAuthentication then stays null.
      sspiAuthentication?.Dispose();
    }
  }

  /// <summary>
  /// Wraps an inner exception in an ImapException that always carries the OperationFailure status.
  /// </summary>
  private ImapException CreateOperationException(string message, Exception innerException)
  {
    return new ImapException(message, innerException, ImapExceptionStatus.OperationFailure);
  }

  [MethodStyle]
  public void Login(GssApiProvider provider) => this.LoginWithGssApiProvider(provider);

  /// <summary>
  /// GSSAPI login with an explicit provider. It passes null credentials to Authenticate, so the
  /// identity comes from the provider or from its defaults.
  /// </summary>
  private void LoginWithGssApiProvider(GssApiProvider provider)
  {
    // method_12 is called before the try block and method_13 in its finally block. The two calls
    // therefore bracket every exit path, including the early throws below.
    this.method_12();
    try
    {
      this.method_16();
      if (this.isAuthenticated)
        throw new InvalidOperationException("Already authenticated.");
      // GssApi must be listed in authenticationMethods. Otherwise the call fails with a message
      // that points to Auto or to GetSupportedAuthenticationMethods.
      if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.GssApi, 0, this.authenticationMethods.Length) < 0)
        throw new ImapException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", new object[1]
        {
          (object) ImapAuthentication.GssApi
        }), ImapExceptionStatus.OperationFailure);
      this.Authenticate((string) null, (string) null, ImapAuthentication.GssApi, provider);
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  /// <summary>
  /// Both strings are rejected when they are null, or empty after Trim. A password of three spaces,
  /// for example, fails with ArgumentException even though its raw length is 3.
  /// </summary>
  [MethodStyle]
  public void Login(string userName, string password, ImapAuthentication method)
  {
    if (userName == null)
      throw new ArgumentNullException(nameof (userName));
    if (userName.Trim().Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (userName));
    if (password == null)
      throw new ArgumentNullException(nameof (password));
    if (password.Trim().Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (password));
    this.LoginWithCredentials(userName, password, method);
  }

  /// <summary>
  /// Shared by credential and token logins. It resolves Auto to one mechanism the server supports
  /// and calls Authenticate once. An explicit method is used only when authenticationMethods
  /// contains it.
  /// </summary>
  private void LoginWithCredentials(
    string userName,
    string password,
    ImapAuthentication method)
  {
    this.method_12();
    try
    {
      this.method_16();
      if (this.isAuthenticated)
        throw new InvalidOperationException("Already authenticated.");
      // Auto tries mechanisms in a fixed order: CramMD5, DigestMD5, Plain, Login, ClearText,
      // GssApi, Ntlm. It takes the first one the server lists that also passes its extra
      // condition, and it makes no second attempt if that mechanism fails.
      if (method == ImapAuthentication.Auto)
      {
        // The two MD5-based mechanisms are skipped whenever CryptoHelper.UseFipsAlgorithmsOnly is
        // true, so Auto then falls through to Plain or later.
        if (!CryptoHelper.UseFipsAlgorithmsOnly && Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.CramMD5, 0, this.authenticationMethods.Length) >= 0)
          this.Authenticate(userName, password, ImapAuthentication.CramMD5, (GssApiProvider) null);
        else if (!CryptoHelper.UseFipsAlgorithmsOnly && Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.DigestMD5, 0, this.authenticationMethods.Length) >= 0)
        {
          this.Authenticate(userName, password, ImapAuthentication.DigestMD5, (GssApiProvider) null);
        }
        else
        {
          // Plain is chosen only while enum102_0 is not ConnectionPhase.Selecting. In that phase,
          // a server that lists both Plain and Login gets Login.
          if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.Plain, 0, this.authenticationMethods.Length) >= 0 && this.enum102_0 != ConnectionPhase.Selecting)
            this.Authenticate(userName, password, ImapAuthentication.Plain, (GssApiProvider) null);
          else if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.Login, 0, this.authenticationMethods.Length) >= 0)
          {
            this.Authenticate(userName, password, ImapAuthentication.Login, (GssApiProvider) null);
          }
          else
          {
            // GssApi and Ntlm are considered last, and only when CultureInfos.smethod_16 accepts
            // the user name. Otherwise both are passed over even when the server offers them.
            if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.ClearText, 0, this.authenticationMethods.Length) >= 0)
              this.Authenticate(userName, password, ImapAuthentication.ClearText, (GssApiProvider) null);
            else if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.GssApi, 0, this.authenticationMethods.Length) >= 0 && CultureInfos.smethod_16(userName))
              this.Authenticate(userName, password, ImapAuthentication.GssApi, (GssApiProvider) null);
            else if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, ImapAuthentication.Ntlm, 0, this.authenticationMethods.Length) >= 0 && CultureInfos.smethod_16(userName))
            {
              this.Authenticate(userName, password, ImapAuthentication.Ntlm, (GssApiProvider) null);
            }
            else
            {
              // Reached only when none of the seven mechanisms qualify, for example when the
              // server lists nothing but GssApi and smethod_16 rejects the user name.
              throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", ImapExceptionStatus.OperationFailure);
            }
          }
        }
      }
      else if (Array.IndexOf<ImapAuthentication>(this.authenticationMethods, method, 0, this.authenticationMethods.Length) < 0)
        throw new ImapException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", new object[1]
        {
          (object) method
        }), ImapExceptionStatus.OperationFailure);
      else
        this.Authenticate(userName, password, method, (GssApiProvider) null);
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  /// <summary>
  /// Token login accepts only OAuth20. Any other method fails here, before the connection is
  /// touched.
  /// </summary>
  [MethodStyle]
  public void Login(string token, ImapAuthentication method)
  {
    if (token == null)
      throw new ArgumentNullException(nameof (token));
    if (token.Trim().Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (token));
    if (method != ImapAuthentication.OAuth20)
      throw new ImapException(string.Format("Authentication method {0} is not token-based.", (object) method), ImapExceptionStatus.OperationFailure);
    // The token travels in the password slot and userName is null. Because method is OAuth20 and
    // never Auto, LoginWithCredentials goes straight to its explicit-method branch.
    this.LoginWithCredentials((string) null, token, method);
  }

  [MethodStyle]
  public bool CheckForUpdates(int duration)
  {
    if (duration < 1)
      throw ArgumentExceptionFactory.smethod_1(nameof (duration), (object) duration, "Argument is out of range of valid values.");
    return this.WaitForUpdates(duration);
  }

  /// <summary>
  /// Reports whether any notifications arrived while waiting. When both extension masks have bit 4
  /// set it uses IDLE; otherwise it polls with NOOP.
  /// </summary>
  private bool WaitForUpdates(int duration)
  {
    this.method_12();
    try
    {
      this.method_17();
      // Durations below 10 get a single NOOP with no waiting. The result then says only whether
      // notifications holds anything right after that NOOP.
      if (duration < 10)
      {
        this.SendCommand("NOOP");
        return this.notifications.Count > 0;
      }
      bool updated = false;
      // This is a TickCount deadline in milliseconds. Both loops compare against it rather than
      // counting their iterations.
      int endTime = Environment.TickCount + duration;
      // The bit must be set in both serverExtensions and clientExtensions. If either mask lacks
      // bit 4, the NOOP polling branch is used.
      if (((long) this.serverExtensions & (long) this.clientExtensions & 4L) == 0L)
      {
        while (true)
        {
          this.SendCommand("NOOP");
          updated |= this.notifications.Count > 0;
          this.method_8();
          lock (this.idleLock)
          {
            if (this.idleCancelRequested)
              break;
          }
          // Each pause is at most 5000 ms and never negative. With duration 12000, the loop sleeps
          // 5000, 5000 and then 2000, and a final NOOP runs after the loop unless a cancel was
          // requested.
          Thread.Sleep(Math.Max(0, Math.Min(5000, endTime - Environment.TickCount)));
          if (Environment.TickCount >= endTime)
            break;
        }
        if (!this.idleCancelRequested)
        {
          this.SendCommand("NOOP");
          updated |= this.notifications.Count > 0;
          this.method_8();
        }
      }
      else
      {
        // A NOOP runs before IDLE so that notifications already queued are handled by method_8
        // first. They are not counted in the result.
        this.SendCommand("NOOP");
        if (this.notifications.Count > 0)
          this.method_8();
        string commandID = "IDLE";
        string command = this.BuildCommand(commandID, new object[0]);
        // The trailing true argument is also used for the reads inside the loop. It is false for
        // the read after DONE that ends the command.
        ImapResponse imapResponse = this.ReadResponse(commandID, ExpungeMode.Always, command, true);
        this.method_25(commandID, imapResponse);
        updated |= this.notifications.Count > 0;
        this.method_8();
        // Reads made while idling may return null, and null responses are skipped.
        // idleCancelRequested is checked under idleLock on each pass, so another thread can end
        // the wait early.
        while (Environment.TickCount < endTime)
        {
          lock (this.idleLock)
          {
            if (this.idleCancelRequested)
            {
              this.idling = true;
              break;
            }
          }
          imapResponse = this.ReadResponse(commandID, ExpungeMode.OnClose, command, true);
          if (imapResponse != null)
          {
            this.method_25(commandID, imapResponse);
            updated |= this.notifications.Count > 0;
            this.method_8();
          }
          // The 1 ms sleep keeps this loop from spinning between reads.
          Thread.Sleep(1);
          this.method_20();
        }
        // DONE ends IDLE whether the deadline passed or a cancel was seen. The tagged completion
        // is then read with ExpungeMode.Never.
        this.SendLine("DONE");
        imapResponse = this.ReadResponse(commandID, ExpungeMode.Never, command, false);
        this.method_25(commandID, imapResponse);
        updated |= this.notifications.Count > 0;
        this.method_8();
      }
      return updated;
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      // idling is reset to false here on every exit, including exceptions.
      this.idling = false;
      this.method_13();
    }
  }

  [MethodStyle]
  public bool FolderExists(string folder)
  {
    // Wildcards are rejected here because CheckFolderExists treats the name as a literal lookup.
    // null is allowed and reports true.
    if (folder != null && folder.IndexOfAny(wildcardChars) >= 0)
      throw new ArgumentException("The specified folder name contains special wildcard characters.", nameof (folder));
    return this.CheckFolderExists(folder);
  }

  private bool CheckFolderExists(string folder)
  {
    this.method_12();
    try
    {
      this.method_17();
      // null, an empty string, a backslash or a slash count as the root and return true without a
      // server round trip. Any other name exists only if ListFolder returns a non-null folder.
      return folder == null || folder.Length == 0 || folder == "\\" || folder == "/" || (this.ListFolder(folder, false) != null);
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  [MethodStyle]
  public ImapFolderCollection GetFolderList(
    string folder,
    ImapFolderListMode mode,
    bool recursive)
  {
    return this.GetFolderListInternal(folder, mode, recursive);
  }

  /// <summary>
  /// Builds a LIST, XLIST or LSUB pattern from the folder and the recursion flag, then parses every
  /// matching response line into an ImapFolderCollection.
  /// </summary>
  private ImapFolderCollection GetFolderListInternal(
    string folder,
    ImapFolderListMode mode,
    bool recursive)
  {
    this.method_12();
    try
    {
      this.method_17();
      // The empty or root forms become the bare pattern "*" when recursive and "%" when not. In
      // IMAP LIST patterns, "*" matches across hierarchy levels and "%" matches within a single
      // level.
      if (folder != null && folder.Length != 0 && !(folder == "\\") && !(folder == "/"))
      {
        if (folder.IndexOfAny(wildcardChars) >= 0)
        {
          if (recursive)
          {
            if (folder.EndsWith("%"))
              folder = folder.Substring(0, folder.Length - 1) + "*";
          }
          else if (folder.EndsWith("*"))
            folder = folder.Substring(0, folder.Length - 1) + "%";
        }
        else
        {
          // A plain name is first resolved on the server, and a missing folder throws instead of
          // returning an empty list. The resolved Name replaces the caller's spelling.
          ImapFolder imapFolder = this.ListFolder(folder, true);
          if (imapFolder == null)
            throw new ImapException("Folder not found.", ImapExceptionStatus.OperationFailure);
          folder = imapFolder.Name;
          if (imapFolder.Delimiter.Length > 0 && !folder.EndsWith(imapFolder.Delimiter))
            folder += imapFolder.Delimiter;
          folder = folder + (recursive ? "*" : "%");
        }
      }
      else
        folder = recursive ? "*" : "%";
      string listCommand;
      // Subscribed mode always uses LSUB. Otherwise XLIST is used only when bit 8 is set in both
      // extension masks.
      if (mode == ImapFolderListMode.Subscribed)
        listCommand = "LSUB";
      else
        listCommand = ((long) this.serverExtensions & (long) this.clientExtensions & 8L) == 0L ? "LIST" : "XLIST";
      // The reference argument is an empty string, so the whole pattern is carried in the mailbox
      // argument.
      ImapResponse commandResponse = this.SendCommand(listCommand, (object) "", (object) ImapHelpers.EncodeMailboxName(folder));
      ImapFolderCollection imapFolderCollection = new ImapFolderCollection();
      foreach (ImapResponseLine line in commandResponse.method_0())
      {
        // Only lines whose Code equals the command just sent are parsed. Other untagged lines in
        // the same response are skipped.
        if (!(line.Code != listCommand))
        {
          ResponseList responseList = ResponseList.Parse(line.Parameters, commandResponse, this.TextEncoding);
          ImapFolder imapFolder = ImapFolder.smethod_0(responseList, listCommand);
          imapFolderCollection.method_0(imapFolder);
        }
      }
      return imapFolderCollection;
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  [MethodStyle]
  public void UnselectFolder(bool purgeDeleted) => this.CloseSelectedFolder(purgeDeleted);

  /// <summary>
  /// selectedFolder is cleared whether or not CLOSE is sent. With purgeDeleted false, no command
  /// goes to the server at all.
  /// </summary>
  private void CloseSelectedFolder(bool purgeDeleted)
  {
    this.method_12();
    try
    {
      this.method_17();
      if (this.selectedFolder == null)
        throw new InvalidOperationException("No folder is selected.");
      if (purgeDeleted)
        this.SendCommand("CLOSE");
      this.selectedFolder = (ImapFolder) null;
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  [MethodStyle]
  public void SelectFolder(string folder, bool readOnly)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    this.SelectFolderInternal(folder, readOnly);
  }

  /// <summary>
  /// Optionally fetches the UNSEEN count with STATUS, then sends SELECT or EXAMINE. selectedFolder
  /// is set only when the server's response has Code 0.
  /// </summary>
  private void SelectFolderInternal(string folder, bool readOnly)
  {
    this.method_12();
    try
    {
      this.method_17();
      string encodedString = ImapHelpers.EncodeMailboxName(folder);
      ImapResponse imapResponse1;
      ImapResponseLine response;
      // With DisableStatusOnSelectFolder set, the STATUS round trip is skipped. response then
      // stays null, and no status list is applied below.
      if (!this.imapSettings.DisableStatusOnSelectFolder)
      {
        StringBuilder statusSpec = new StringBuilder("(UNSEEN)");
        imapResponse1 = this.SendCommand("STATUS", (object) encodedString, (object) statusSpec);
        response = imapResponse1.method_3("STATUS", (string) null);
      }
      else
      {
        imapResponse1 = (ImapResponse) null;
        response = (ImapResponseLine) null;
      }
      // The previous selection is cleared before SELECT is sent. If the new selection fails, no
      // folder is selected afterwards.
      this.selectedFolder = (ImapFolder) null;
      string commandID = readOnly ? "EXAMINE" : "SELECT";
      string command = this.BuildCommand(commandID, new object[1]{ (object) encodedString });
      ImapResponse imapResponse2 = this.ReadResponse(commandID, ExpungeMode.Never, command, false);
      if (imapResponse2.Code == 0)
      {
        // readOnly can only become true here. An OK line with READ-ONLY turns a SELECT into a
        // read-only selection, but an EXAMINE never becomes writable.
        readOnly |= imapResponse2.method_3("OK", "READ-ONLY") != null;
        this.selectedFolder = new ImapFolder(folder, readOnly, true);
        // The STATUS result fetched before SELECT is parsed into the new folder only when that
        // line exists and has parameters.
        if (response != null && response.Parameters != null)
        {
          ResponseList responseList = ResponseList.Parse(response.Parameters, imapResponse1, this.TextEncoding);
          this.selectedFolder.method_2(responseList);
        }
      }
      this.method_25(commandID, imapResponse2);
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  [MethodStyle]
  public void CreateFolder(string folder)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    this.SendCommandSafely("CREATE", (object) ImapHelpers.EncodeMailboxName(folder));
  }

  [MethodStyle]
  public void DeleteFolder(string folder)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    this.SendCommandSafely("DELETE", (object) ImapHelpers.EncodeMailboxName(folder));
  }

  [MethodStyle]
  public void RenameFolder(string folder, string newFolderName)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    if (newFolderName == null)
      throw new ArgumentNullException(nameof (newFolderName));
    if (newFolderName.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (newFolderName));
    this.SendCommandSafely("RENAME", (object) ImapHelpers.EncodeMailboxName(folder), (object) ImapHelpers.EncodeMailboxName(newFolderName));
  }

  [MethodStyle]
  public void Subscribe(string folder)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    this.SendCommandSafely("SUBSCRIBE", (object) ImapHelpers.EncodeMailboxName(folder));
  }

  [MethodStyle]
  public void Unsubscribe(string folder)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    this.SendCommandSafely("UNSUBSCRIBE", (object) ImapHelpers.EncodeMailboxName(folder));
  }

  [MethodStyle]
  public ImapFolder GetFolderInfo(string folder)
  {
    if (folder == null)
      throw new ArgumentNullException(nameof (folder));
    if (folder.Length == 0)
      throw new ArgumentException("String cannot have zero length.", nameof (folder));
    return this.GetFolderStatus(folder);
  }

  /// <summary>
  /// Sends a STATUS request for five counters and builds the folder from the STATUS line. Unlike
  /// most workers it has no method_12 bracket of its own and relies on SendCommandSafely.
  /// </summary>
  private ImapFolder GetFolderStatus(string folder)
  {
    StringBuilder stringBuilder = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
    ImapResponse imapResponse = this.SendCommandSafely("STATUS", (object) ImapHelpers.EncodeMailboxName(folder), (object) stringBuilder);
    ImapResponseLine imapResponseLine = imapResponse.method_3("STATUS", (string) null);
    // A missing STATUS line, or one without parameters, is treated as a protocol violation instead
    // of returning an empty folder.
    if (imapResponseLine == null || imapResponseLine.Parameters == null)
      throw new ImapException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Missing expected '{0}' response.", new object[1]
      {
        (object) "STATUS"
      }), ImapExceptionStatus.ServerProtocolViolation);
    ResponseList responseList = ResponseList.Parse(imapResponseLine.Parameters, imapResponse, this.TextEncoding);
    return ImapFolder.smethod_1(folder, responseList);
  }

  [MethodStyle]
  public void RequestCheckpoint() => this.SendCheckpoint();

  private void SendCheckpoint()
  {
    this.method_12();
    try
    {
      this.method_17();
      if (this.selectedFolder == null)
        throw new InvalidOperationException("No folder is selected.");
      this.SendCommand("CHECK");
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  [MethodStyle]
  public void Purge(ImapMessageSet messageSet)
  {
    if (messageSet != null && !messageSet.Boolean_0)
    {
      if (!messageSet.IsUniqueIdSet)
        throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", nameof (messageSet));
      // A non-empty UID set needs bit 1 in both extension masks. null or a set with Boolean_0 true
      // passes without these checks and leads to a plain EXPUNGE.
      if (((long) this.serverExtensions & (long) this.clientExtensions & 1L) == 0L)
        throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
    }
    this.ExpungeMessages(messageSet);
  }

  /// <summary>
  /// Sends a plain EXPUNGE for a null set or a set whose Boolean_0 is true. Any other set goes out
  /// as UID EXPUNGE with that set.
  /// </summary>
  private void ExpungeMessages(ImapMessageSet messageSet)
  {
    this.method_12();
    try
    {
      this.method_17();
      if (this.selectedFolder == null)
        throw new InvalidOperationException("No folder is selected.");
      if (messageSet == null || messageSet.Boolean_0)
        this.SendCommand("EXPUNGE");
      else
        this.SendCommand("UID", (object) "EXPUNGE", (object) messageSet);
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  /// <summary>
  /// Validates the request, derives the partial-fetch range, then fills one collection in two
  /// steps: FetchIntoCollection followed by FetchBodyParts.
  /// </summary>
  private ImapMessageCollection FetchMessages(
    ImapMessageSet messageSet,
    int fields,
    bool fetchOption,
    long offset,
    int length)
  {
    if (fields == 0)
      throw new ArgumentException("No fields specified.", nameof (fields));
    if (messageSet == null)
      throw new ArgumentNullException(nameof (messageSet));
    // A set whose Int32_0 is 0 returns an empty collection before method_12 runs, so no command is
    // sent.
    if (messageSet.Int32_0 == 0)
      return new ImapMessageCollection();
    this.method_12();
    try
    {
      this.method_17();
      if (this.selectedFolder == null)
        throw new InvalidOperationException("No folder is selected.");
      // A selected folder that reports zero messages gets one NOOP to refresh its counts. The
      // fetch is skipped only if the count is still 0 afterwards.
      if (this.selectedFolder.TotalMessageCount == 0)
      {
        this.SendCommand("NOOP");
        if (this.selectedFolder.TotalMessageCount == 0)
          return new ImapMessageCollection();
      }
      // The folder's ValidityId is read once here, cast to uint, and passed to FetchIntoCollection
      // along with the other fetch data.
      uint validityId = (uint) this.selectedFolder.ValidityId;
      string fetchPayloadRange;
      // The range is "offset.length", and a negative length means int.MaxValue. For example,
      // offset 100 with length 50 gives "100.50", offset 100 with length -1 gives
      // "100.2147483647", and offset 0 with length 20 gives "0.20".
      if (offset > 0L || length >= 0 && offset >= 0L)
      {
        fetchPayloadRange = length < 0 ? string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0}.{1}", new object[2]
        {
          (object) offset,
          (object) int.MaxValue
        }) : string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0}.{1}", new object[2]
        {
          (object) offset,
          (object) length
        });
      }
      else
      {
        // This branch is reached when offset is 0 with a negative length, or when offset is
        // negative. Both values are then reset to -1 and no range string is used.
        offset = -1L;
        length = -1;
        fetchPayloadRange = (string) null;
      }
      ImapMessageCollection messages = new ImapMessageCollection();
      // The same collection instance passes through both steps, so FetchBodyParts works on the
      // messages that FetchIntoCollection added.
      this.FetchIntoCollection(messages, messageSet, fields, validityId, fetchOption, fetchPayloadRange, offset);
      this.FetchBodyParts(messages, fields);
      return messages;
    }
    catch (Exception ex)
    {
      this.method_23(ex);
      throw;
    }
    finally
    {
      this.method_13();
    }
  }

  /// <summary>
  /// Search rejects a null set, null parameters or an empty field mask before delegating. An empty
  /// parameters array is allowed and is passed through as it is.
  /// </summary>
  [MethodStyle]
  public ImapMessageCollection Search(
    ImapMessageSet messageSet,
    ImapListFields fields,
    params ImapSearchParameter[] parameters)
  {
    if (messageSet == null)
      throw new ArgumentNullException(nameof (messageSet));
    if (parameters == null)
      throw new ArgumentNullException(nameof (parameters));
    if (fields == 0)
      throw new ArgumentException("No fields specified.", nameof (fields));
    return this.method_77(messageSet, fields, parameters);
  }
}
