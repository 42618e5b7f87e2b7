/*
 * Decides whether the system clock looks set back. It compares the current local time with the
 * encrypted login time and last-used time stored in the first AutoLogoutInfo row. A missing data
 * set, or a table with no rows, counts as tampered.
 */
using System;
using System.Data;
using evranex.com.utils;
using evranex.com.magic.model;

namespace model.com.magic.model
{
    public static class ClockTamper
    {
        // The key AutoLogoutInfo is written with.
        private const string EncryptionKey = DatabaseManager.ENCRYPT_DECRYPT_KEY;

        public static bool IsClockTampered()
        {
            var isTampered = false;

            // The local time is formatted to text and then parsed back, so it goes through the
            // same CommonUtil.GetFormatedDateTime call as the decrypted stored values it is
            // compared with.
            var date = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            var currentTime = CommonUtil.GetFormatedDateTime(date);


            using (DataSet ds = DatabaseManager.Instance.FetchDataFromAutoLogoutInfoTable())
            {
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables["AutoLogoutInfo"].Rows.Count > 0)
                    {
                        DataRow row = ds.Tables["AutoLogoutInfo"].Rows[0];

                        if (row != null)
                        {
                            var loginTime = StringCipher.Decrypt(row["LoginTime"].ToString(), EncryptionKey);

                            var lastUsedTime = CommonUtil.GetFormatedDateTime(StringCipher.Decrypt(row["LastAppUsedTime"].ToString(), EncryptionKey));

                            var timeDiff = currentTime.Subtract(lastUsedTime);

                            var loginTimeYesterday = CommonUtil.GetFormatedDateTime(loginTime).AddDays(-1);

                            // TimeSpan.Days truncates toward zero, so a clock up to just under a
                            // day behind the last-used time still passes: last used at 20:00 and
                            // now 10:00 on the same day gives -10 hours, and Days is 0. The second
                            // check lets the clock be at most one day before the login time.
                            if (timeDiff.Days >= 0 && currentTime >= loginTimeYesterday)
                            {
                                isTampered = false;
                            }
                            else
                            {
                                isTampered = true;
                            }
                        }
                        else
                        {
                            isTampered = true;
                        }
                    }
                    else
                    {
                        isTampered = true;
                    }
                }
                else
                {
                    isTampered = true;
                }
            }

            return isTampered;

        }
    }
}
