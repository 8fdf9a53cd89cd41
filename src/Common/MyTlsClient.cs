/*
 * Supplies a BouncyCastle TLS client whose authentication sends no client certificate and checks
 * the server's certificate itself. The check has three steps: the chain must be non-empty, it must
 * build through Windows X509Chain, and the leaf must be issued for the host given to the
 * constructor. Each failure raises a bad_certificate alert that aborts the handshake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;
using CertificateRequest = Org.BouncyCastle.Crypto.Tls.CertificateRequest;

namespace IXTATIX.Client.Common
{
	internal class MyTlsClient : DefaultTlsClient
	{
		private readonly string host;

		/// <param name="host">所连服务器的主机名，证书须签发给它</param>
		public MyTlsClient(string host)
		{
			this.host = host;
		}

		public override TlsAuthentication GetAuthentication()
		{
			return new MyTlsAuthentication(host);
		}
	}
	internal class MyTlsAuthentication : TlsAuthentication
	{
		private readonly string host;

		public MyTlsAuthentication(string host)
		{
			this.host = host;
		}

		public TlsCredentials GetClientCredentials(CertificateRequest certificateRequest)
		{
			// Returning null means no client certificate is offered when the server asks for one.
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
			// Starts at 1 because entry 0 is the server's own certificate; the others are offered
			// only as intermediates for building the chain.
			for (int i = 1; i < certificateList.Length; i++)
			{
				x509Chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(certificateList[i].GetEncoded()));
			}
			if (!x509Chain.Build(new X509Certificate2(certificateList[0].GetEncoded())))
			{
				throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}
			if (!IssuedForHost(certificateList[0]))
			{
				throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}
		}

		// 证书的主题备用名称(DNS)须有一个与主机名相符（可为左起一级的 *.），没有备用名称时看主题CN
		private bool IssuedForHost(X509CertificateStructure certificate)
		{
			ICollection altNames = new Org.BouncyCastle.X509.X509Certificate(certificate).GetSubjectAlternativeNames();
			// Each alternative name arrives as a two-item list of type code and value; only
			// DNS-type entries are kept.
			List<string> names = (altNames ?? new ArrayList()).Cast<IList>().Where(n => (int)n[0] == GeneralName.DnsName).Select(n => (string)n[1]).ToList();
			if (names.Count == 0)
			{
				names = certificate.Subject.GetValueList(X509Name.CN).Cast<string>().ToList();
			}
			int dot = host.IndexOf('.');
			// Example: host "a.example.com" has its first dot at 1, so "*.example.com" minus its
			// first character (".example.com") matches host.Substring(1). "x.a.example.com" would
			// compare ".a.example.com" and fail, so a wildcard covers only one label. A host with
			// no dot, or one starting with a dot, never matches a wildcard.
			return names.Any(name => string.Equals(name, host, StringComparison.OrdinalIgnoreCase)
				|| (name.StartsWith("*.") && dot > 0 && string.Equals(name.Substring(1), host.Substring(dot), StringComparison.OrdinalIgnoreCase)));
		}
	}
}
