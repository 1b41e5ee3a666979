/*
 * Plain serializable holder for a token, its secret, a verifier, a callback-confirmed flag, a user
 * id and a screen name, with no behavior of its own.
 */
using System;

namespace Hammock.Authentication.OAuth
{
    [Serializable]
    public class OAuthToken
    {
        public virtual string Token { get; set; }
        public virtual string TokenSecret { get; set; }
        public virtual string Verifier { get; set; }
        public virtual bool CallbackConfirmed { get; set; }
        public virtual string UserId { get; set; }
        public virtual string ScreenName { get; set; }
    }
}
