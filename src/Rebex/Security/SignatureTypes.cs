namespace Rebex.Security.Certificates
{
	// Types named only in signatures of interfaces that nothing in this library implements or calls.
	public class CertificateChain { }
}

namespace Rebex.Security.Cryptography
{
	public class KeyDerivationParameters { }
	public class KeyMaterialDeriver { }
}

namespace Rebex.Security.Cryptography.Pkcs
{
	public class PrivateKeyInfo { }
	public class PublicKeyInfo { }
}
