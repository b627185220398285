using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
	/// <summary>
	/// Certificates (with their private keys) a client may present when a server asks for one.
	/// </summary>
	public class CertificateCollection : List<X509Certificate2>
	{
	}
}
