/*
 * An IPrincipal wrapping an EncoreIdentity whose role check always answers false, so any
 * role-based authorization fails.
 */
using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    public class EncorePrincipal : IPrincipal
    {
        public EncorePrincipal(EncoreIdentity identity)
        {
            Identity = identity;
        }

        public IIdentity Identity { get; private set; }

        public bool IsInRole(string role)
        {
            return false;
        }
    }
}
