/*
 * Plain holder for a provider's type and name, with no change notification.
 */
namespace CDACommon.ViewModel
{
    public class ProviderViewModel
    {
        public string ProviderType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
