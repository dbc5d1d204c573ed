/*
 * Request body that pairs an access token with the id of the secret to read; the id is nullable,
 * so a missing value can be detected.
 */
namespace ZalviZa.Models.Api
{
    public class GetSecretDetailsRequest
    {
        public string AccessToken { get; set; }

        public int? SecretId { get; set; }
    }
}
