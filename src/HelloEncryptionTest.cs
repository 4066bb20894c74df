using UnityEngine;

// Test Class
// Note: Change the key and iv to something secure and random when using this class
public class HelloEncryptionTest : MonoBehaviour {
    string key = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
    string iv = "REPLACE_WITH_32_CHAR_SECRET_IV!!";

	// Use this for initialization
	void Start () {
	    HelloEncryption he = new HelloEncryption(this.key, this.iv);
        string testString = "originalstring";
        string encryptedString = he.Encrypt(testString);
        string decryptedString = he.Decrypt(encryptedString);
        Debug.Log(testString);
        Debug.Log(encryptedString);
        Debug.Log(decryptedString);
	}
}
