// Stand-in for the Azure AD sign-in service: the self-signed https certificate for localhost.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SignIn;

/// <summary>Made at the first start and kept (localhost.pfx, localhost.crt as PEM) outside the work tree.</summary>
public static class StandInCertificate
{
    private static readonly string Folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) is { Length: > 0 } d ? d : Path.GetTempPath(),
        "UserAttendanceSignInStandIn");

    public static string PemPath => Path.Combine(Folder, "localhost.crt");

    public static X509Certificate2 LoadOrCreate()
    {
        var pfxPath = Path.Combine(Folder, "localhost.pfx");
        if (File.Exists(pfxPath) && File.Exists(PemPath))
        {
            var kept = X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null);
            if (kept.NotAfter > DateTime.Now.AddDays(1)) return kept;
        }
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        // Its own authority, so it can be imported as one.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature
            | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        Directory.CreateDirectory(Folder);
        var pfx = made.Export(X509ContentType.Pfx);
        File.WriteAllBytes(pfxPath, pfx);
        File.WriteAllText(PemPath, made.ExportCertificatePem() + "\n");
        return X509CertificateLoader.LoadPkcs12(pfx, null);
    }
}
