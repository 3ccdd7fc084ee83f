using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Dalronia.Core;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Xps.Signing;
using Xunit;

namespace Dalronia.Tests
{
    // The RC4 key stream that PDF encryption (StandardSecurityHandler) and the cipher stream rest on; the XML signature of XPS packages (XpsSigner).
    public class CryptoTests
    {
        [Fact]
        public void Rc4EncryptsTheKnownVectorAndDecryptsItBack()
        {
            byte[] plain = Encoding.ASCII.GetBytes("Plaintext");
            byte[] cipher = new byte[plain.Length];
            new Rc4Transform(Encoding.ASCII.GetBytes("Key")).TransformBlock(plain, 0, plain.Length, cipher, 0);
            Assert.Equal("BBF316E8D940AF0AD3", System.BitConverter.ToString(cipher).Replace("-", ""));

            byte[] back = new byte[cipher.Length];
            new Rc4Transform(Encoding.ASCII.GetBytes("Key")).TransformBlock(cipher, 0, cipher.Length, back, 0);
            Assert.Equal(plain, back);
        }

        [Fact]
        public void XpsSignatureWithAnRsaKeyUsesSha256AndVerifies()
        {
            // A self-signed RSA certificate (CN=Signer, password "test") and one page part signed with it.
            string pfx = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pfx");
            File.WriteAllBytes(pfx, System.Convert.FromBase64String(Certificate));
            PdfSecurity security = new PublisherSection().Pdf.Security;
            security.CertificatePath = pfx;
            security.CertificatePassword = "test";
            XpsSigner signer = new XpsSigner { Credentials = new XpsSigner.SigningCredentials(security) };
            byte[] page = Encoding.UTF8.GetBytes("<FixedPage Width=\"816\" Height=\"1056\"/>");
            signer.AddPart(new MemoryStream(page), "Documents/1/Pages/1.fpage", "application/vnd.ms-package.xps-fixedpage+xml");
            MemoryStream part = new MemoryStream();
            signer.WriteSignature(new XmlTextWriter(part, Encoding.UTF8));

            XmlDocument signature = new XmlDocument { PreserveWhitespace = true };
            signature.Load(new MemoryStream(part.ToArray()));
            SignedXml signed = new SignedXml(signature);
            signed.LoadXml(signature.DocumentElement);
            Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", signed.SignatureMethod);
            Assert.True(signed.CheckSignature(new X509Certificate2(pfx, "test"), true));
            // Every reference, the package object's and the page's, has a SHA-256 digest; the page's is that of its bytes.
            XmlNamespaceManager names = new XmlNamespaceManager(signature.NameTable);
            names.AddNamespace("d", "http://www.w3.org/2000/09/xmldsig#");
            foreach (XmlElement method in signature.SelectNodes("//d:DigestMethod", names))
                Assert.Equal("http://www.w3.org/2001/04/xmlenc#sha256", method.GetAttribute("Algorithm"));
            Assert.Equal(System.Convert.ToBase64String(SHA256.Create().ComputeHash(page)),
                signature.SelectSingleNode("//d:Reference[starts-with(@URI, '/Documents')]/d:DigestValue", names).InnerText);
            File.Delete(pfx);
        }

        private const string Certificate = "MIIFvQIBAzCCBYcGCSqGSIb3DQEHAaCCBXgEggV0MIIFcDCCAm8GCSqGSIb3DQEHAaCCAmAEggJcMIICWDCCAlQGCyqGSIb3DQEMCgEDoIICHDCCAhgGCiqG"
            + "SIb3DQEJFgGgggIIBIICBDCCAgAwggFpoAMCAQICFEl0/Mddt9wJ2Zn5ViQ6sqWGqOZaMA0GCSqGSIb3DQEBCwUAMBExDzANBgNVBAMMBlNpZ25lcjAgFw0y"
            + "NjEyMTcwMDMxMDhaGA8yMTI2MTEyMzAwMzEwOFowETEPMA0GA1UEAwwGU2lnbmVyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDQxble3x2dlWUTDW09"
            + "sz9KZlNyDjacfqvsBE/kDJptnu1r28/zJgmNE6CAiNkmf7D6dWFbFz0/DE+r+2sHyUTCb/ebs5l9gENboOZa+i+gs2NiXbw0APun2HaSV4OccvuPLoQulGat"
            + "nxlSzJzpmyPChK/iPDVDSl3Ql7On0wZ/cwIDAQABo1MwUTAdBgNVHQ4EFgQUoaxT4edrszi6ftyc6eoLz+DaijIwHwYDVR0jBBgwFoAUoaxT4edrszi6ftyc"
            + "6eoLz+DaijIwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQCrBEzg3JXtXgcOcZg7ufaNafp4cqRT4i2ZKYMzO+sedVrA/bucXpCcIayIsZ0g"
            + "cbTDXI4dRT54Skap+TGLpBieLQsWUEXj5G2uyqM6up90pWODtAqU88+76+N2fp4R0hx43bCkrnOEDnXGle6IlwjxUBwZtdgNMSDe1F6qdSC0sjElMCMGCSqG"
            + "SIb3DQEJFTEWBBSEaW04PIbT1qp2Xds7luXrQDPC+DCCAvkGCSqGSIb3DQEHAaCCAuoEggLmMIIC4jCCAt4GCyqGSIb3DQEMCgECoIICpjCCAqIwHAYKKoZI"
            + "hvcNAQwBAzAOBAjhYyOCiUuXwQICCAAEggKA2g+jls6Dg4tTe+fyagASUTDzk4zLhjSF5LCIPDr0RDf5soe+BI4ygcfAoTGim8vp4rY4B90sFik4U0Bd6sXF"
            + "kB1vNkyrvLd0I3x8qr7c0gqDTKQir1qKhV02fS7zN8tMHMB5Jv9QsyHKaND/sybnoMsFYssRDKny4BPaDFs6szMl3/rd/7eXVItf+i+Jh46UlOHmmHJNPUf1"
            + "3xGFQZahMv//7KaSxIoCpJUd8kdVO9w1JXqu9cvJ/fGnVsU/oKiksF2PxwlO2AJxFSX9GCS+R3Mtz5ogaUfB8o0W1Z67m6ZRGWtgz/BB0o324sjr+m0BS0hs"
            + "KPEY2BwZ18d2eLjsNQbdfd5WxJRlpi0uR5SLbEyX4dKoYUTAy9imfGn/Zq7yJFX56nwkKWqpkT2Jk+X+4ImAzkti2vW92vZoPpMy8ZdZkjq7WQwDXsLkptfW"
            + "gOBVpFKKI7U/VGXELxm3KdO14tpFgDXJKKPM+5PM/kBvARLJqAVw1CYzP0rW/qDDDQTMFY7kUVY5ecwDVgixrWYXE0sGY2BgcDYp081CQvYVntdVLKUXoqU9"
            + "8EsHwMWdqNMUoTcKPphPkU51zNCi9P/lHU0+D5X5+UYpBGYJMjax6WbATRjDRbmXPOE7FdXMMV4VXOkhXg7YWg9TRGmZ1RuzRneFuXN+UsJDnUoF5VQuJoaF"
            + "PJveI/O7y3ghQSmP4Wkl2tIC7sAJS8F+e4wpYGbe0fPi/15iYUMvrtP71l1jeCU6iCj+AQpzGYx964hDYPHOYsMEtPeE1xsH4bhH/JRwUYCFx6365BufeQHq"
            + "rgwjgfsN1X91vq0ljuVs5R0P9jxDubYjYbdXu1+GschpaV4zFDElMCMGCSqGSIb3DQEJFTEWBBSEaW04PIbT1qp2Xds7luXrQDPC+DAtMCEwCQYFKw4DAhoF"
            + "AAQU9UjFeHjZDPkfsKS1azD/PWrP0uQECKEU2ZweTs6W";
    }
}
