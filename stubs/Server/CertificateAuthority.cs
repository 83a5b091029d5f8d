// Stand-in for the PI Web API, tag-list API and app backend servers: the TLS side. Its own CA
// (PEM at caFile, key at caFile + ".key", reused when both exist) issues a certificate for every
// host name a client asks for (SNI), so `https://<any>.example` is trusted through SSL_CERT_FILE.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Server
{
    sealed class CertificateAuthority
    {
        readonly X509Certificate2 ca;
        readonly ConcurrentDictionary<string, X509Certificate2> issued = new ConcurrentDictionary<string, X509Certificate2>(StringComparer.OrdinalIgnoreCase);

        CertificateAuthority(X509Certificate2 ca)
        {
            this.ca = ca;
        }

        public static CertificateAuthority LoadOrCreate(string caFile)
        {
            caFile = Path.GetFullPath(caFile);
            string keyFile = caFile + ".key";
            if (File.Exists(caFile) && File.Exists(keyFile))
            {
                return new CertificateAuthority(X509Certificate2.CreateFromPemFile(caFile, keyFile));
            }
            using ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=lanlaLor Server stand-in CA", key, HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
            Directory.CreateDirectory(Path.GetDirectoryName(caFile));
            File.WriteAllText(keyFile, key.ExportPkcs8PrivateKeyPem());
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(keyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
            File.WriteAllText(caFile, cert.ExportCertificatePem());
            return new CertificateAuthority(cert);
        }

        /// <summary>The certificate for a host name (made on first use, then kept).</summary>
        public X509Certificate2 For(string host) => issued.GetOrAdd(string.IsNullOrEmpty(host) ? "localhost" : host, Issue);

        X509Certificate2 Issue(string host)
        {
            using ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            if (IPAddress.TryParse(host, out IPAddress ip))
            {
                names.AddIpAddress(ip);
            }
            else
            {
                names.AddDnsName(host);
            }
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
            byte[] serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7F;
            DateTimeOffset notAfter = DateTimeOffset.UtcNow.AddYears(1);
            using X509Certificate2 cert = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), notAfter < ca.NotAfter ? notAfter : ca.NotAfter, serial);
            using X509Certificate2 withKey = cert.CopyWithPrivateKey(key);
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
        }
    }
}
