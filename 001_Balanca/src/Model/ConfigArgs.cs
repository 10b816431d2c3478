/*
 * Event arguments carrying a Usuario list and a RegistroHUB in public fields, both null until set.
 */
using System;
using System.Collections.Generic;

namespace Balanca.Model
{
    public class ConfigArgs : EventArgs
    {
        public List<Usuario> usuarios;
        public RegistroHUB dados;
    }
}
