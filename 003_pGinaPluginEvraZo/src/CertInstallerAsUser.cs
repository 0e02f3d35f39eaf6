using System;
using System.Security.Cryptography.X509Certificates;
using pGina.Plugin.EvraZo.PInvoke;

using pGina.Shared.Types;
using System.Security.Principal;
using System.Runtime.InteropServices;

// It implements the Store function of the "ICertInstaller" Interface
// Similar to -- TokenStoreAsUser
//
// Under this system context, we will impersonate a pGina user and then call functions whose target should
// be stored under the HKEY_CURRENT_USER environment

namespace pGina.Plugin.EvraZo
{
    using MidaNo;

    /// <summary>
    /// Installs a user's certificates and bearer token while impersonating that user, so that
    /// CurrentUser stores and the user's own data-protection key are the ones used instead of the
    /// service account's.
    /// </summary>
    public class CertInstallerAsUser : ICertInstaller
    {
        private UserInformation _pGinaUser;
        private AldaNexUser _aldaNexUser;

        public CertInstallerAsUser(UserInformation pGinaUser, AldaNexUser aldaNexUser)
        {
            _pGinaUser = pGinaUser;
            _aldaNexUser = aldaNexUser;
        }
        
        // This function implements its parent interface
        // ICertInstallation.cs
        public void Store(CertPackage certPackage, StoreLocation storeLocation, ITokenStore tokenStore)
        {
            try
            {    
                // Asynchronously impersonate user to handle certificate and token storing
                System.Threading.Thread t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // This runs on a separate thread, so any failure can only be logged here;
                        // the caller of Store never sees it.
                        doWorkUnderImpersonation(_aldaNexUser, _pGinaUser, certPackage, storeLocation, tokenStore);
                    }
                    catch(Exception e)
                    {
                        Logger.Error(e.ToString());
                    }
                }
                );
                
                // The thread is started and not joined, so Store returns before the certificates
                // are installed, and the caller cannot tell whether installation succeeded.
                t.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Remove(StoreLocation storeLocation)
        {
            throw new NotImplementedException();
        }
       
        // This function will implement a custom logon as an attempt to write to the HKEY_CURRENT_USER
        // enviornment 
        private void doWorkUnderImpersonation(
            AldaNexUser aldaNexUser,
            UserInformation pGinaUser,
            CertPackage certPackage,
            StoreLocation storeLocation,
            ITokenStore tokenStore)
        {
            WindowsImpersonationContext impersonationContext = null;
            SafeTokenHandle safeTokenHandle;
            String domain = pGinaUser.Domain;
            String username = pGinaUser.Username;
            String password = pGinaUser.Password;
            

            try
            {
                Logger.DebugFormat("doWorkUnderImpersonation: Windows identity before impersonation: [{0}]",
                  System.Security.Principal.WindowsIdentity.GetCurrent().Name);

                // An empty domain is replaced by the machine name, so the logon is checked against
                // the local account database. A null domain does not match this test and is passed
                // on unchanged.
                if (domain == "")
                {
                    domain = Environment.MachineName;
                }
                
                // Logon as the target pGina user to enable their
                // environment for writting certs

                if (!NativeMethods.LogonUser(
                    username,
                    domain,
                    password,
                    LogonType.LOGON32_LOGON_INTERACTIVE,
                    LogonProvider.LOGON32_PROVIDER_DEFAULT,
                    out safeTokenHandle))
                {
                    // A failed logon writes an error entry and returns, so neither the
                    // certificate nor the token is stored.
                    Logger.ErrorFormat("Exception impersonating user, error code: [{0}]",
                        Marshal.GetLastWin32Error());
                    return;
                }

                // The token handle is disposed when this block ends, but the impersonation is
                // undone later, in the finally block. The impersonation therefore outlives the
                // handle's using scope.
                using (safeTokenHandle)
                {
                    impersonationContext = WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle());
                    // Check the identity.
                    Logger.DebugFormat("doWorkUnderImpersonation: Windows identity after impersonation: [{0}]",
                        System.Security.Principal.WindowsIdentity.GetCurrent().Name);

                    Logger.Info("Installing certificate - Start");

                    // This must run after Impersonate so that storeLocation is resolved against
                    // the logged-on user's profile.
                    CertStore store = new CertStore(new CertChain());
                    store.Store(certPackage, storeLocation); //Certs being stored in Cert Store

                    Logger.Info("Installing certificate - Finish");


                    // Another ITokenStore.cs Interface here
                    if (tokenStore != null)
                    {
                        // The user needs to have an SID to be able to store the bearer token in anything but the
                        // default pGina SID
                        if (!pGinaUser.HasSID)
                        {
                            // A token store keyed on a missing SID would have no user registry
                            // hive to write to. At this point the certificate is already
                            // installed, so only the token is skipped.
                            Logger.Error("Store bearer token: No SID for user: " + pGinaUser.Username);
                            return;
                        }

                        Logger.DebugFormat("Storing token for pGina user: {0} SID: {1}", pGinaUser.Username, pGinaUser.SID.Value);

                        // In this context it is storing with the SID
                        tokenStore.Store(pGinaUser.SID);
                    }
                    else
                    {
                        Logger.Error("TokenStore is not valid -- cannot store bearer token");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Exception impersonating user, error code: {0}",
                    ex.ToString()); 
            }
            finally
            {
                // Undo restores the thread's original identity. It stays null when the logon
                // failed or Impersonate threw, and then there is nothing to undo.
                if(impersonationContext != null)
                    impersonationContext.Undo();
            }
        }
    }
}
