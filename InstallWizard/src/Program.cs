/*
 * Detects the installed Excel version from the registry and works out the Office bitness from it.
 * It then launches the matching x86 or x64 MSI package from the Package folder under the current
 * directory and waits for it to finish. When the installer exits, its Exited handler reads the
 * product's install path from the registry and opens the manual there. If Excel is missing or the
 * bitness cannot be read, a console message is shown instead.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace InstallWizard
{
    class Program
    {
        static void Main(string[] args)
        {
            // EnableRaisingEvents must be true before Start for Exited to fire; the one handler
            // serves both package branches.
            Process msiInstaller = new Process();
            msiInstaller.EnableRaisingEvents = true;
            msiInstaller.Exited += new EventHandler(msiInstaller_Exited);
            // Zero means no Excel registration was found; a positive value is the major version
            // number.
            int verOffice = getOfficeVer();

            if (verOffice > 0)
            {
                String cwd = Environment.CurrentDirectory;
                String bitOffice = getOfficeBitness(verOffice);

                // A Bitness string other than x86 or x64 matches no branch, so nothing is
                // installed or printed.
                if (bitOffice == "x86")
                {
                    msiInstaller.StartInfo.FileName = "\"" + cwd + "\\Package\\BelreNia_x86.msi\"";
                    msiInstaller.Start();
                    msiInstaller.WaitForExit();
                }
                else if (bitOffice == "x64")
                {
                    msiInstaller.StartInfo.FileName = "\"" + cwd + "\\Package\\BelreNia_x64.msi\"";
                    msiInstaller.Start();
                    msiInstaller.WaitForExit();
                }
                else if(bitOffice == null)
                    {
                        // The message explains how to check the bitness in Excel and run the right
                        // package by hand.
                        Console.WriteLine("无法侦测到Office位元数资讯, 您可通过以下方法完成安装: \r\nStep1. 开启Excel并打开任一个活页簿 \r\nStep.2 【档案】>【帐户】>【关于Excel】以确认位元数(32位/64位)\r\nStep.3 打开本安装包Package文件夹, 选择对应的安装包执行安装, 若为32位请选_x86, 64位请选_x64");
                    }
                
            }
            else
            {
                Console.WriteLine("本产品须搭配Microsoft Office Excel运行, 未侦测到本机存在已安装的Excel应用");
            }
            // WaitForExit above runs the Exited handler before it returns; this waits for the key
            // that its message asks for.
            Console.ReadKey();
            
        }
        
        private static void msiInstaller_Exited(object sender, EventArgs e)
        {
            Console.WriteLine("RTD Installed, Press Any Key to Continue...");
            RegistryKey localKey;
            try //Windows32
            {
                // A missing key anywhere in this chain, or a missing Path value, throws
                // NullReferenceException and moves on to the 64-bit view below.
                localKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Alnovo Futures").OpenSubKey("RTD");
                String installPath = localKey.GetValue("Path").ToString();
                // The stored path is joined straight to the file name, so it must end with a
                // separator for the manual to be found.
                Process.Start("\"" + installPath + "Manual.pdf\"");
            }
            catch (NullReferenceException)//Windows64
            {
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                localKey = localKey.OpenSubKey(@"SOFTWARE\Alnovo Futures\RTD");
                // Not installed (the installer was cancelled): no manual to open.
                if (localKey == null || localKey.GetValue("Path") == null)
                    return;
                String installPath = localKey.GetValue("Path").ToString();
                Process.Start("\"" + installPath + "Manual.pdf\"");
            }
        }

        static int getOfficeVer()
        {
            RegistryKey excelKey = Registry.ClassesRoot.OpenSubKey("Excel.Application");
            RegistryKey localKey = excelKey != null ? excelKey.OpenSubKey("CurVer") : null;
            if (localKey != null)
            { 
            String strOfficeVer = localKey.GetValue("").ToString(); // strOfficeVer == "Excel.Application.XX"
            // Every non-digit is removed, so "Excel.Application.16" becomes "16" and returns 16.
            return Convert.ToInt32(Regex.Replace(strOfficeVer, @"[^\d\d]", "")); //return OfficeVer
            }
            return 0; //No office installed

        }

        static String getOfficeBitness(int verOffice)
        {
            if (verOffice >= 14)//Office 2010 and above
            { 
            RegistryKey localKey;
            // "F1" adds one decimal place, so 16 gives "16.0", which matches key names like
            // Office\16.0\Outlook.
            String strOfficeVer = verOffice.ToString("F1", CultureInfo.InvariantCulture);
            localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            localKey = localKey.OpenSubKey(String.Format(@"SOFTWARE\Microsoft\Office\{0}\Outlook", strOfficeVer)); //Get from HKLM\Microsoft\Office\XX.0\Outlook+Bitness from registry starting from Office2010
            // A key without a Bitness value gives null: bitness unknown.
            if (localKey != null)
                return localKey.GetValue("Bitness") as String;
            // Falls back to the default registry view when the 64-bit view has no such key.
            localKey = Registry.LocalMachine.OpenSubKey(String.Format(@"SOFTWARE\Microsoft\Office\{0}\Outlook", strOfficeVer));
            if (localKey != null)
                return localKey.GetValue("Bitness") as String;
            else
            return null;
            }
            return "x86"; //Office 2007, no 64bit support so 32bit should be installed
        }
    }
}
