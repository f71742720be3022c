using System;
using System.Collections.Generic;
using ElriBex;
using Microsoft.Win32;
using Xunit;

namespace ElriBex.Tests
{
    public class SquirrelsWindowsRegistryTests : IDisposable
    {
        private const string sub = @"Software\ElriBexTests";

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(sub, false);
            Registry.LocalMachine.DeleteSubKeyTree(sub, false);
        }

        [Fact]
        public void ReadsFromTheUserRootFirstThenTheMachineRoot()
        {
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "Shared", "machine"));
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "MachineOnly", "machine"));
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Shared", "user"));

            RegistryRootKeys found;
            Assert.Equal("user", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub, "Shared", out found));
            Assert.Equal(RegistryRootKeys.HKEY_CURRENT_USER, found);
            Assert.Equal("machine", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub, "MachineOnly", out found));
            Assert.Equal(RegistryRootKeys.HKEY_LOCAL_MACHINE, found);
            Assert.Equal("machine", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "Shared"));
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, sub, "MachineOnly", out found));
            Assert.Equal(RegistryRootKeys.UNKNONWN, found);
        }

        [Fact]
        public void WritesStringsOtherKindsAndNewKeys()
        {
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Text", "hello"));
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Number", 42, RegistryValueKind.DWord));
            Assert.True(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\New", "Made", "yes", RegistryValueKind.String, true));

            Assert.Equal("hello", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Text"));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(sub))
            {
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Number"));
                Assert.Equal(42, key.GetValue("Number"));
            }
            Assert.Equal("yes", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\New", "Made"));
        }

        [Fact]
        public void DeletesAUserValue()
        {
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Gone", "soon");

            Assert.True(SquirrelsWindowsRegistry.Delete(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Gone"));
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Gone"));
        }

        [Fact]
        public void ReadsAWholeKeyWithNestedSubkeysAndUserValuesWinning()
        {
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\Flat", "Shared", "user");
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub + @"\Flat", "Shared", "machine");
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub + @"\Flat", "MachineOnly", "machine");
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\Tree", "Skipped", "own value");
            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\Tree\leaf", "Name", "leaf");
            Registry.CurrentUser.CreateSubKey(sub + @"\Tree\Empty").Close();

            Dictionary<String, Object> flat = SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub + @"\Flat");
            Assert.Equal(2, flat.Count);
            Assert.Equal("user", flat["Shared"]);
            Assert.Equal("machine", flat["MachineOnly"]);

            Dictionary<String, Object> tree = SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\Tree");
            Assert.Equal(new[] { "leaf" }, tree.Keys);
            Assert.Equal("leaf", ((Dictionary<String, Object>)tree["leaf"])["Name"]);

            // HKLM lacks this key: the user's values still come back.
            Dictionary<String, Object> userOnly = SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub + @"\Tree\leaf");
            Assert.Equal("leaf", userOnly["Name"]);
        }

        [Fact]
        public void RefusesUnknownRootsEmptyNamesAndMissingKeys()
        {
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.UNKNONWN, sub, "Text"));
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, "", "Text"));
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, sub, ""));

            Assert.Null(SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.UNKNONWN, sub));
            Assert.Null(SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.HKEY_CURRENT_USER, ""));
            Assert.Null(SquirrelsWindowsRegistry.GetAllValues(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub + @"\Missing"));

            Assert.False(SquirrelsWindowsRegistry.Write(RegistryRootKeys.UNKNONWN, sub, "Text", "x"));
            Assert.False(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, "", "Text", "x"));
            Assert.False(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "", "x"));
            Assert.False(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, sub, "Text", null));
        }

        [Fact]
        public void WritesToTheCombinedRootAndDeletesOutsideTheUserRootAreRefused()
        {
            Assert.False(SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub, "Text", "x"));
            Assert.Null(SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub, "Text"));

            SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "Kept", "machine");
            Assert.False(SquirrelsWindowsRegistry.Delete(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "Kept"));
            Assert.False(SquirrelsWindowsRegistry.Delete(RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE, sub, "Kept"));
            Assert.Equal("machine", SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_LOCAL_MACHINE, sub, "Kept"));

            Assert.False(SquirrelsWindowsRegistry.Delete(RegistryRootKeys.HKEY_CURRENT_USER, sub + @"\Missing", "Kept"));
        }
    }
}
