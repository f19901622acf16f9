/*
 * Checks that Config values reach disk through AsynFileHelper, and that per-user settings are
 * keyed by the current User and fall back to defaults. Also checks that a failed background save
 * does not stop later saves, and that the signed-in profile is written and then cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace sellario.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void appSettingIsSavedToDisk()
        {
            Config.setConfigString(Define.auotLoginKey, "False");
            // config.dat holds the whole settings dictionary, so the saved value can be read back
            // by key.
            Dictionary<string, string> saved = (Dictionary<string, string>)AsynFileHelper.readObjectWithFileName("\\config.dat");
            Assert.Equal("False", saved[Define.auotLoginKey]);
            Assert.Equal("False", Config.getConfigString(Define.auotLoginKey));
        }

        [Fact]
        public void userSettingsBelongToTheUserAndFallBackToDefaults()
        {
            // A fresh random id means no stored settings exist yet, so the defaults show: silence
            // false and pop-up true.
            string userA = Guid.NewGuid().ToString("N");
            User.setUser(new UserProfile { Id = userA });
            bool value = true;
            Function.getUserOperatePara(Define.silenceKey, ref value);
            Assert.False(value);
            Function.getUserOperatePara(Define.msgPopUpKey, ref value);
            Assert.True(value);

            Config.setUserConfigString(Define.msgPopUpKey, "False");
            Function.getUserOperatePara(Define.msgPopUpKey, ref value);
            Assert.False(value);

            // A different user does not see userA's stored value and gets the default again.
            User.setUser(new UserProfile { Id = Guid.NewGuid().ToString("N") });
            Function.getUserOperatePara(Define.msgPopUpKey, ref value);
            Assert.True(value);

            User.setUser(new UserProfile { Id = userA });
            Function.getUserOperatePara(Define.msgPopUpKey, ref value);
            // Switching back to userA finds the False stored earlier.
            Assert.False(value);
        }

        [Fact]
        public void aQueuedSaveThatFailsLeavesLaterSavesWritten()
        {
            // GetTempFileName creates a file, so using it as a directory makes the first save
            // fail. Each sleep gives the background writer 2.5 seconds.
            string notADirectory = Path.GetTempFileName();
            string kept = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
            AsynFileHelper.saveObject("lost", Path.Combine(notADirectory, "config.dat"));
            Thread.Sleep(2500);
            AsynFileHelper.saveObject("kept", kept);
            Thread.Sleep(2500);
            Assert.Equal("kept", AsynFileHelper.readObject(kept));
        }

        [Fact]
        public void signedInUserIsSavedAndClearedOnDisk()
        {
            User.setUser(new UserProfile { Id = "u7", Jwt = "j7", Com_info = new CompanyInfo { Id = "c7" } });
            User.updateLocal();
            UserProfile saved = (UserProfile)AsynFileHelper.readObjectWithFileName("\\user.dat");
            Assert.Equal("c7", saved.Com_info.Id);
            Assert.Equal("c7", User.GetCurCompanyId());
            Assert.Equal("j7", User.getJWT());

            // Setting a null user and then calling updateLocal deletes user.dat. With nobody
            // signed in, the JWT reads as "" and the company id as null.
            User.setUser(null);
            User.updateLocal();
            Assert.Null(AsynFileHelper.readObjectWithFileName("\\user.dat"));
            Assert.False(User.isLogin());
            Assert.Null(User.GetCurCompanyId());
            Assert.Equal("", User.getJWT());
        }
    }
}
