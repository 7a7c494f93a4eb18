/*
 * Extends the token request with an Agree flag. ToRequest copies the five credential fields into a
 * new base GetTokenRequest, so Agree is not part of what is sent.
 */
using Shares.Dtos.Client;

namespace SyveNo.Models
{
    public class GetTokenModel : GetTokenRequest
    {
        public bool Agree { get; set; }
        public GetTokenRequest ToRequest()
        {
            return new GetTokenRequest()
            {
                clientCode = this.clientCode,
                passWord = this.passWord,
                userName = this.userName,
                verifyCode = this.verifyCode,
                verifyCodeSign = this.verifyCodeSign,
            };
        }
    }
}
