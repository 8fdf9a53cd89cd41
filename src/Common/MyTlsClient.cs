using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;
using CertificateRequest = Org.BouncyCastle.Crypto.Tls.CertificateRequest;

namespace IXTATIX.Client.Common
{
	internal class MyTlsClient : DefaultTlsClient
	{
		public override TlsAuthentication GetAuthentication()
		{
			return new MyTlsAuthentication();
		}
	}
	internal class MyTlsAuthentication : TlsAuthentication
	{
		public TlsCredentials GetClientCredentials(CertificateRequest certificateRequest)
		{
			return null;
		}

		public void NotifyServerCertificate(Certificate serverCertificate)
		{
			X509CertificateStructure[] certificateList = (serverCertificate == null) ? null : serverCertificate.GetCertificateList();
			if (certificateList == null || certificateList.Length == 0)
			{
				throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}
			X509Chain x509Chain = new X509Chain();
			for (int i = 1; i < certificateList.Length; i++)
			{
				x509Chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(certificateList[i].GetEncoded()));
			}
			if (!x509Chain.Build(new X509Certificate2(certificateList[0].GetEncoded())))
			{
				throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}
		}
	}
}
