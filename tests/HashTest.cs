/*
 * Loads the Android hash class by name and checks a password hashes to the digest stored user
 * records carry.
 */
using System;
using Balanca.DependencyServices;
using Xunit;

namespace Balanca.Tests
{
	public class HashTest
	{
		[Fact]
		public void PasswordHashIsTheUpperCaseMd5HexThatTheStoredUsersHold()
		{
			var hash = (iHash)Activator.CreateInstance(typeof(Droid.DialogAndroid).Assembly.GetType("Balanca.Droid.HashAndroid"));

			Assert.Equal("81DC9BDB52D04DC20036DBD8313ED055", hash.generateMD5("1234"));
		}
	}
}
