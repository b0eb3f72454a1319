/*
 * An IIdentity carrying a user name and company Id that reports a fixed authentication type.
 */
using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    public class EncoreIdentity : IIdentity
    {
        public EncoreIdentity(string name, int companyId)
        {
            Name = name;
            CompanyId = companyId;
        }

        public string Name { get; private set; }
        public int CompanyId { get; private set; }

        public string AuthenticationType
        {
            get { return "Encore"; }
        }

        public bool IsAuthenticated
        {
            // A null or empty name means not authenticated; CompanyId plays no part in this check.
            get { return !string.IsNullOrEmpty(Name); }
        }
    }
}
