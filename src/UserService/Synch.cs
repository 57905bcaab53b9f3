/*
 * Synchronizes the dashboard's preferences with a remote web service. Signup creates an account,
 * SaveData uploads local prefs, and PullData downloads and restores them. SaveData and PullData
 * follow the same sequence: prompt through GetAuthorization, allowing three counted login
 * failures; log in with the plain password; then send a Base64 MD5 hash of it with the data call.
 * Component prefs files are encrypted with a key and IV derived from the password before upload,
 * and decrypted with the same derivation after download, so the same password must be used both
 * ways. Failed service calls are turned into message boxes and SyncResult values by
 * EvaluateReturnResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuaviLor.Dashboard.UserService.us.onlinehome.pelvaro;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace QuaviLor.Dashboard.UserService
{
    /// <summary>
    /// Outcome returned by SaveData and PullData. InvalidUP is returned both when login attempts
    /// run out and when the data call rejects the credentials.
    /// </summary>
    public enum SyncResult 
    { 
        Success, UserCancel, InvalidUP, ExceededStorageLimit, UnknownError
    }; 

    public static class Synch 
    {
        /// <summary>
        /// Shows a modal AuthForm and hands back its entered values only when it closes with OK. On
        /// any other dialog result both outputs are empty strings and the method returns false,
        /// which callers treat as a user cancel.
        /// </summary>
        private static bool GetAuthorization(out string userName, out string password)
        {
            AuthForm frmAuth = new AuthForm();
            if(frmAuth.ShowDialog() == DialogResult.OK)
            {
                userName = frmAuth.Username;
                password = frmAuth.Password;
                return true;
            }
            else
            {
                userName = String.Empty;
                password = String.Empty;
                return false;
            }
        }

        /// <summary>
        /// Reshows the same signup form until the service returns something other than UnknownError
        /// or UserAlreadyExists. rv starts as UnknownError, so the first pass always runs. Cancel
        /// exits without a message, and an IOError exits after its error box.
        /// </summary>
        public static void Signup()
        {
            DBService service = new DBService();
            ReturnValue rv = ReturnValue.UnknownError;

            SignupForm frmSignup = new SignupForm();
            while (rv == ReturnValue.UnknownError || rv == ReturnValue.UserAlreadyExists)
            {
                DialogResult result = frmSignup.ShowDialog();
                if (result == DialogResult.Cancel)
                    return;
                // The password is not sent as typed. Its UTF-8 bytes are hashed with MD5, and the
                // 16-byte digest is Base64-encoded into a 24-character string, the same form
                // SaveData and PullData send as encodedPassword.
                Byte[] encBytes = System.Text.Encoding.UTF8.GetBytes(frmSignup.Password);
                MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider();
                Byte[] hash = csp.ComputeHash(encBytes);
                rv = service.AddUser(frmSignup.UserName, Convert.ToBase64String(hash));
                if (rv == ReturnValue.UserAlreadyExists)
                    MessageBox.Show("That username is already taken. Please choose another.", "User Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else if (rv == ReturnValue.IOError)
                {
                    MessageBox.Show("The server is unable to create your account at this time. An IOError occurred.", "Server Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            MessageBox.Show("Your account has been created.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static SyncResult SaveData()
        {

            DBService service = new DBService();

            string username = "";
            string password = "";
            bool authorized = false;
            int retries = 0;

            // Only IncorrectPassword and UserDoesNotExist count toward the three tries; any other
            // non-success result prompts again without counting. For example, three wrong
            // passwords in a row end the loop with authorized still false.
            while (retries < 3)
            {
                if (!GetAuthorization(out username, out password))
                    return SyncResult.UserCancel;

                // Login uses the plain password from the dialog, while the later SaveUserData call
                // receives the hashed form.
                ReturnValue authRetVal = service.AttemptUserLogin(username, password);

                if (authRetVal == ReturnValue.Success)
                {
                    authorized = true;
                    break;
                }

                if (authRetVal == ReturnValue.IncorrectPassword || authRetVal == ReturnValue.UserDoesNotExist)
                    retries++;
            }

            if (!authorized)
                return SyncResult.InvalidUP;

            ProgressForm frmPr = new ProgressForm();
            // The wrangler wraps the progress form. Each return after this point closes it: on
            // success directly, and on failure both here and inside EvaluateReturnResult.
            GenericWrangler wrangler = new GenericWrangler(frmPr);
            wrangler.WaitForEvent();
            //Hash the password again with fresh bytes before they're sent for a little more security
            MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider();
            Byte[] hash = csp.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
            string encodedPassword = Convert.ToBase64String(hash);

            // prefs.xml is read whole into a buffer sized from its file length and is sent without
            // encryption.
            FileInfo finfo = new FileInfo(Core.AppDataPath + @"\prefs.xml");
            Byte[] fileData = new byte[finfo.Length];
            FileStream fs = new FileStream(Core.AppDataPath + @"\prefs.xml", FileMode.Open, FileAccess.Read);
            fs.Read(fileData, 0, fileData.Length);
            fs.Close();

            DBComponent[] components = null;
            // Every file in the component prefs folder becomes one DBComponent at the same index,
            // so an empty folder yields an empty array.
            string[] componentPrefsFiles = Directory.GetFiles(Core.ComponentPrefsPath, "*.*");
            if (componentPrefsFiles != null)
            {
                components = new DBComponent[componentPrefsFiles.Length];
                for (int i = 0; i < componentPrefsFiles.Length; i++)
                {
                    FileInfo fi = new FileInfo(componentPrefsFiles[i]);
                    byte[] encFileData = new byte[fi.Length];
                    FileStream fstr = new FileStream(componentPrefsFiles[i], FileMode.Open, FileAccess.Read);
                    fstr.Read(encFileData, 0, encFileData.Length);
                    fstr.Close();
                    //Before sending, encrypt the prefs files using the local password as the 256-bit encryption key
                    //IV and salt should be the same on both sides, so it's set here on the client
                    //The 256-bit key and the IV are derived from the password, with these bytes as the salt
                    Byte[] IV = new Byte[] { 1, 160, 176, 102, 18, 37 };
                    // PasswordDeriveBytes yields a stream of bytes: the first 32 form the key and
                    // the next 16 the IV passed to CreateEncryptor. PullData builds a fresh
                    // instance with the same password and salt and takes bytes in the same order,
                    // which is what lets it recover the same key and IV.
                    PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, IV);
                    Byte[] key = pdb.GetBytes(32);
                    RijndaelManaged rmSym = new RijndaelManaged();
                    ICryptoTransform encryptor = rmSym.CreateEncryptor(key, pdb.GetBytes(16));
                    MemoryStream msOut = new MemoryStream();
                    CryptoStream csOut = new CryptoStream(msOut, encryptor, CryptoStreamMode.Write);
                    csOut.Write(encFileData, 0, encFileData.Length);
                    // FlushFinalBlock writes the padded last block; without it msOut would lack
                    // the tail of the ciphertext. With the default 16-byte block and PKCS7
                    // padding, a 40-byte file becomes 48 bytes.
                    csOut.FlushFinalBlock();
                    Byte[] finalFile = msOut.ToArray();
                    components[i] = new DBComponent();
                    components[i].PrefsData = finalFile;
                    // Only the bare file name is stored, so PullData can rebuild the path under
                    // ComponentPrefsPath.
                    components[i].PrefsFileName = Path.GetFileName(componentPrefsFiles[i]);
                    components[i].UserName = username;
                }
            }

            //This is where custom component synchronization happens 

            List<DBComponentFile> customs = new List<DBComponentFile>();

            PrefsComponentDependency[] deps = Core.Preferences.GetAllDependencies();
            if (deps != null)
            {
                for (int i = 0; i < deps.Length; i++)
                {
                    string path;
                    // Dependencies marked Images are read from ImagesPath; every other folder
                    // value falls back to ComponentsPath.
                    if (deps[i].Folder == DependencyFolder.Images)
                        path = Core.ImagesPath + "\\";
                    else
                        path = Core.ComponentsPath + "\\";

                    FileInfo fi = new FileInfo(path + deps[i].FileName);
                    byte[] encFileData = new byte[fi.Length];
                    DBComponentFile dbcf = new DBComponentFile();
                    FileStream fstr = new FileStream(path + deps[i].FileName, FileMode.Open, FileAccess.Read);
                    fstr.Read(encFileData, 0, encFileData.Length);
                    fstr.Close();
                    // Dependency files are sent as read, without the encryption applied to
                    // component prefs.
                    dbcf.FileData = encFileData;
                    dbcf.FileName = deps[i].FileName;
                    // The folder travels as the string Images or Components. PullData compares
                    // against Images to choose where to write the file back.
                    if (deps[i].Folder == DependencyFolder.Images)
                        dbcf.Folder = "Images";
                    else
                        dbcf.Folder = "Components";

                    customs.Add(dbcf);
                }
            }

            ReturnValue retVal = service.SaveUserData(username, encodedPassword, fileData, components, customs.ToArray());

            if (retVal != ReturnValue.Success)
            {
                wrangler.CloseForm();
                return EvaluateReturnResult(retVal, ref wrangler);
            }
            else
            {
                // UseRemotePrefs is set only after the server reports success.
                Core.Preferences.UseRemotePrefs = true;
                wrangler.CloseForm();
                return SyncResult.Success;
            }
        }

        /// <summary>
        /// Repeats SaveData's login loop and password hashing, then downloads prefs.xml, dependency
        /// files and encrypted component prefs. It writes them over the local copies and reloads
        /// preferences.
        /// </summary>
        public static SyncResult PullData()
        {
            DBService service = new DBService();

            string username = "";
            string password = "";
            bool authorized = false;
            int retries = 0;

            while (retries < 3)
            {
                if (!GetAuthorization(out username, out password))
                    return SyncResult.UserCancel;

                ReturnValue authRetVal = service.AttemptUserLogin(username, password);

                if (authRetVal == ReturnValue.Success)
                {
                    authorized = true;
                    break;
                }

                if (authRetVal == ReturnValue.IncorrectPassword || authRetVal == ReturnValue.UserDoesNotExist)
                    retries++;
            }

            if (!authorized)
                return SyncResult.InvalidUP;

            ProgressForm frmPr = new ProgressForm();
            GenericWrangler wrangler = new GenericWrangler(frmPr);
            wrangler.WaitForEvent();
            MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider();
            Byte[] hash = csp.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
            string encodedPassword = Convert.ToBase64String(hash);

            byte[] fileData;
            DBComponent[] componentData;
            DBComponentFile[] customFiles;

            ReturnValue retVal = service.GetUserData(username, encodedPassword, out fileData, out componentData, out customFiles);

            if (retVal != ReturnValue.Success)
            {
                // The close is guarded here because an InvalidOperationException from it would
                // otherwise skip EvaluateReturnResult and its message box.
                try
                {
                    wrangler.CloseForm();
                }
                catch (InvalidOperationException) { /*Do nothing*/ }
                return EvaluateReturnResult(retVal, ref wrangler);
            }
            else
            {
                // FileMode.Create truncates any existing prefs.xml, so the downloaded copy fully
                // replaces it.
                FileStream fs = new FileStream(Core.AppDataPath + @"\prefs.xml", FileMode.Create, FileAccess.Write);
                fs.Write(fileData, 0, fileData.Length);
                fs.Close();

                if (customFiles != null)
                {
                    for (int i = 0; i < customFiles.Length; i++)
                    {
                        string path;
                        // Any folder string other than Images is written under ComponentsPath,
                        // matching how SaveData labels its files.
                        if (customFiles[i].Folder == "Images")
                            path = Core.ImagesPath + "\\";
                        else
                            path = Core.ComponentsPath + "\\";

                        fs = new FileStream(path + customFiles[i].FileName, FileMode.Create, FileAccess.Write);
                        fs.Write(customFiles[i].FileData, 0, customFiles[i].FileData.Length);
                        fs.Close();
                    }
                }

                // Each component is decrypted with the key and IV derived from password exactly as
                // in SaveData. A password other than the one used to upload would not reproduce
                // them.
                for (int i = 0; i < componentData.Length; i++)
                {
                    //Decrypt component prefs files using the local password as the 256-bit decryption key
                    //IV and salt should be the same on both sides, so it's set here on the client
                    Byte[] IV = new Byte[] { 1, 160, 176, 102, 18, 37 };
                    PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, IV);
                    Byte[] key = pdb.GetBytes(32);
                    RijndaelManaged rmSym = new RijndaelManaged();
                    ICryptoTransform decryptor = rmSym.CreateDecryptor(key, pdb.GetBytes(16));
                    MemoryStream inMs = new MemoryStream(componentData[i].PrefsData);
                    CryptoStream csIn = new CryptoStream(inMs, decryptor, CryptoStreamMode.Read);
                    // The output buffer is sized to the ciphertext, which padding makes at least
                    // as long as the plaintext. The read loop adds to nDecrypted until the stream
                    // ends, so only the real plaintext is written: a 48-byte ciphertext from a
                    // 40-byte file leaves nDecrypted at 40.
                    byte[] outData = new byte[componentData[i].PrefsData.Length];
                    int nDecrypted = 0, nRead;
                    while ((nRead = csIn.Read(outData, nDecrypted, outData.Length - nDecrypted)) > 0)
                        nDecrypted += nRead;
                    string path = Core.ComponentPrefsPath + "\\" + componentData[i].PrefsFileName;
                    fs = new FileStream(path, FileMode.Create, FileAccess.Write);
                    fs.Write(outData, 0, nDecrypted);
                    fs.Close();
                }

                // Preferences are reloaded only after prefs.xml, the dependency files and every
                // component prefs file have been written, so the reload sees the downloaded state.
                Core.DeserializePrefs();
                wrangler.CloseForm();

                return SyncResult.Success;
            }
        }

        /// <summary>
        /// Maps a ReturnValue to a message box and a SyncResult, closing the wrangler's form on
        /// each failure branch; Success passes through without closing. IncorrectPassword and
        /// UserDoesNotExist show identical text and both become InvalidUP.
        /// </summary>
        private static SyncResult EvaluateReturnResult(ReturnValue retVal, ref GenericWrangler w)
        {
            if (retVal == ReturnValue.TooMuchData)
            {
                MessageBox.Show("Codename: Dashboard is attempting to send too much data to the server. Users are limited to 1MB of data.", "Too Much Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                w.CloseForm();
                return SyncResult.ExceededStorageLimit;
            }
            else if (retVal == ReturnValue.IncorrectPassword)
            {
                MessageBox.Show("The username and password combination you have supplied is incorrect.", "Invalid Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                w.CloseForm();
                return SyncResult.InvalidUP;
            }
            else if (retVal == ReturnValue.UserDoesNotExist)
            {
                MessageBox.Show("The username and password combination you have supplied is incorrect.", "Invalid Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                w.CloseForm();
                return SyncResult.InvalidUP;
            }
            else if (retVal != ReturnValue.Success)
            {
                // Any other non-success value, including UnknownError and IOError, ends up here
                // and is reported as UnknownError.
                MessageBox.Show("The data transfer failed. The server returned and unknown error.","Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                w.CloseForm();
                return SyncResult.UnknownError;
            }
            else
                return SyncResult.Success;
        }
    }
}
