/*
 * Reads a connection string from the first argument, prints its IP, port, account and password,
 * then builds and prints a rewritten string with the new IP and port plus optional account and
 * password, and its Base64 form.
 */
using System;
using EVMETOR.eShop.PortModifyTool;

if (args.Length < 3)
{
    Console.WriteLine("usage: dotnet run --project example -- \"<connection string>\" <ip> <port> [account] [password]");
    return;
}

string connStr = args[0];
Console.WriteLine("IP: " + Utility.GetDataSourceIPFromConnStr(connStr));
Console.WriteLine("Port: " + Utility.GetPortFromConnStr(connStr));
Console.WriteLine("Account: " + Utility.GetAccountFromConnStr(connStr));
Console.WriteLine("Password: " + Utility.GetPwdFromConnStr(connStr));

// Account and password are optional arguments and fall back to empty strings when not given.
string newConnStr = Utility.GetNewConnStr(connStr, args[1], args[2], args.Length > 3 ? args[3] : "", args.Length > 4 ? args[4] : "");
Console.WriteLine("New: " + newConnStr);
Console.WriteLine("Base64: " + Utility.EnBase64(newConnStr));
