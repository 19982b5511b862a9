/// <summary>
/// Handler signature that receives the sender and a stress test name string.
/// </summary>
public delegate void OpenStressTestDetailsEventHandler(object sender, string stressTestName);
