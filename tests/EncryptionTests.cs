using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EncryptionTests
{
    // What HelloEncryption encrypts with a 32-character key and iv, it decrypts to the same text.
    [Fact]
    public void EncryptedTextDecryptsToTheOriginal()
    {
        var he = new HelloEncryption("0123456789abcdefghijklmnopqrstuv", "vutsrqponmlkjihgfedcba9876543210");
        var encrypted = he.Encrypt("{\"method\":\"HighscoreSave\"}");
        Assert.NotEqual("{\"method\":\"HighscoreSave\"}", encrypted);
        Assert.Equal("{\"method\":\"HighscoreSave\"}", he.Decrypt(encrypted));
        Assert.Equal("{\"firstname\":\"Åsa\"}", he.Decrypt(he.Encrypt("{\"firstname\":\"Åsa\"}")));
    }
}
