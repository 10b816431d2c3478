/*
 * Declares a single method, generateMD5, that takes and returns a string.
 */
using System;

namespace Balanca.DependencyServices
{
    public interface iHash
    {
        String generateMD5(String pass);
    }
}
