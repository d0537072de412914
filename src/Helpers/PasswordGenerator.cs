/*
 * Generates passwords from a cryptographic random source. The first six characters are ASCII
 * letters and any later positions are digits, so the default length of 8 gives six letters
 * followed by two digits.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace iService.Helpers
{
    public class PasswordGenerator
    {
        private readonly int _passwordLength;

        public PasswordGenerator()
        {
            _passwordLength = 8;
        }

        public PasswordGenerator(int length)
        {
            _passwordLength = length;
        }

        public string NewPassword()
        {

            const string chars = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            const string nums = @"0123456789";
            using (var rnd = RandomNumberGenerator.Create())
            {
                var builder = new StringBuilder(_passwordLength);
                // A length of 6 or less gives letters only, and a length of 0 gives an empty
                // string.
                for (var i = 0; i < _passwordLength; i++)
                    if (i < 6)
                        builder.Append(chars[NextIndex(rnd, chars.Length)]);
                    else
                        builder.Append(nums[NextIndex(rnd, nums.Length)]);

                return builder.ToString();
            }
        }

        private static int NextIndex(RandomNumberGenerator rnd, int max)
        {
            var buffer = new byte[4];
            // Rejection sampling avoids modulo bias. For max 52, uint.MaxValue % 52 is 47, so
            // limit is 4294967248, an exact multiple of 52, and any draw at or above it is
            // retried.
            var limit = uint.MaxValue - uint.MaxValue % (uint)max;
            uint value;
            do
            {
                rnd.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);

            return (int)(value % (uint)max);
        }
    }
}
