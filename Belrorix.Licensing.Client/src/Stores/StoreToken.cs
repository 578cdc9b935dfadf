/*
 * Immutable pair of access and refresh token with ordinal string equality, serving as the unit the
 * token store saves and loads.
 */
using System;
using Belrorix.Licensing.Client.Extensions;

namespace Belrorix.Licensing.Client.Stores
{
  public class StoreToken : IEquatable<StoreToken>
  {
    public string AccessToken { get; }

    public string RefreshToken { get; }

    public StoreToken(string accessToken, string refreshToken)
    {
      // A null or empty access token is rejected. A missing refresh token becomes empty, so
      // RefreshToken is never null and GetHashCode never meets a null.
      if (accessToken.IsMissing())
        throw new ArgumentException("accessToken must not be empty");
      AccessToken = accessToken;
      RefreshToken = !refreshToken.IsMissing() ? refreshToken : string.Empty;
    }

    public static bool operator ==(StoreToken token1, StoreToken token2)
    {
      // Handles a null left side without calling Equals, so two nulls compare equal.
      if (ReferenceEquals(token1, null))
        return ReferenceEquals(token2, null);
      return token1.Equals(token2);
    }

    public static bool operator !=(StoreToken token1, StoreToken token2) => !(token1 == token2);

    public bool Equals(StoreToken other) =>
      !ReferenceEquals(other, null) &&
      (ReferenceEquals(this, other) ||
        string.Equals(this.AccessToken, other.AccessToken) &&
        string.Equals(this.RefreshToken, other.RefreshToken));

    public override bool Equals(object obj) => this.Equals(obj as StoreToken);

    public override int GetHashCode()
    {
      // Combines both string hashes, which keeps the hash consistent with Equals, since equal
      // tokens have equal strings.
      return AccessToken.GetHashCode() * 397 ^ RefreshToken.GetHashCode();
    }
  }
}
