// Stand-in for Fabric's Answers kit: each event is written to the console.
using System;

namespace Fabric.Answers {

	public class Answers {
		public static void LogSignUp(string method, bool success) { Console.WriteLine("Answers: SignUp method=" + method + " success=" + success); }
		public static void LogLogin(string method, bool success) { Console.WriteLine("Answers: Login method=" + method + " success=" + success); }
	}
}
