/*
 * Parses the query string of an OAuth callback URI into an authorization code, or into an error
 * code and description, set once in the constructor.
 */
using System;

namespace PelneTra
{
    /// <summary>
    /// 认证结果
    /// </summary>
    public class AuthResult
    {
        /// <summary>
        /// 认证结果
        /// </summary>
        /// <param name="resultUri">回调的Uri</param>
        public AuthResult(Uri resultUri)
        {
            // An empty query yields one empty item after trimming and splitting, which matches no
            // key, so all properties stay null.
            string query = resultUri.Query;
            foreach (var item in query.TrimStart('?').Split('&'))
            {
                // Keys match case-sensitively, and a repeated key overwrites the earlier value.
                switch (item.Split('=')[0])
                {
                    case "code":
                        // The code and error values are kept as received.
                        AuthorizeCode = item.Split('=')[1];
                        break;
                    case "error":
                        ErrorCode = item.Split('=')[1];
                        break;
                    case "error_description":
                        // Only the description is unescaped, so "Access%20denied" becomes "Access
                        // denied"; a '+' stays as is.
                        ErrorDescription = Uri.UnescapeDataString(item.Split('=')[1]);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// OAuth认证返回的代码
        /// </summary>
        public string AuthorizeCode { get; private set; }

        /// <summary>
        /// OAuth认证返回的错误代码
        /// 储存错误代码
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// OAuth认证返回的错误描述
        /// 储存错误描述
        /// </summary>
        public string ErrorDescription { get; private set; }
    }
}
