// Using a template for call back - let the compiler check the correctness of our code.
// For more information see http://msdn.microsoft.com/en-CA/vcsharp/gg557533#Delegates
public delegate void TemplateDelegate<T>(T response);
