/*
 * String keys for claims that carry an access token and a client IP.
 */
namespace ZalviZa.Constants;

public static class ClaimTypes
{
    public const string AccessToken = "AccessToken";
    
    public const string Ip = "Ip";
}
