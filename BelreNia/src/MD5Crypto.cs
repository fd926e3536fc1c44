/*
 * Derives a login token: the account and the password are each hashed with MD5 to lowercase hex,
 * the two 32-character strings are joined, and MD5 of that joined text is kept in
 * MD5_UserLoginInfo.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace BelreNia
{
    public class MD5Crypto
    {
        public string MD5_UserLoginInfo { get; private set; }

        public MD5Crypto(string userAccount, string userPassword)
        {
            string UsernameMd5 = getMD5Hash(userAccount);
            string PasswordMd5 = getMD5Hash(userPassword);
            string ToBeEncrypted = UsernameMd5 + PasswordMd5;

            this.MD5_UserLoginInfo = getMD5Hash(ToBeEncrypted);
        }

        private string getMD5Hash(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash. 
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Create a new Stringbuilder to collect the bytes and create a string
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data and format each one as ahexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes
                    // 32 characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }

                // Returns the hexadecimal string.
                return sBuilder.ToString(); 
            }
        }

    }
}
