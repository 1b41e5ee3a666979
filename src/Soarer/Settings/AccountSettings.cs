/*
 * Converts between runtime Twitter.Account objects and a plain AccountSettings record holding an
 * id, a screen name and two token pairs per account. SaveAccountSettings keeps only accounts that
 * have a user and a screen name, and stamps the record with the current application version.
 * LoadAccountSettings rebuilds accounts with new TwitterService clients created from the two
 * consumer key pairs in resources, and marks each as Processing. Tokens are copied as strings, so
 * the saved record holds no service objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TweetSharp;

namespace Soarer.Settings
{
    public class AccountSettings : ISettings
    {
        public string Version { get; set; }
        public List<AccountData> Accounts { get; set; }

        /// <summary>
        /// The parameterless constructor starts with an empty list and the current version, so a
        /// new instance never has a null Accounts list.
        /// </summary>
        public AccountSettings()
        {
            this.Version = Utilities.ApplicationVersion;
            this.Accounts = new List<AccountData>();
        }

        public static AccountSettings SaveAccountSettings(ICollection<Twitter.Account> accounts)
        {
            var saveAccounts = new List<AccountData>();
            // A null collection is treated as empty, so the result is a settings object with no
            // accounts rather than null.
            if(accounts == null)
            {
                accounts = new List<Twitter.Account>();
            }
            foreach(var account in accounts)
            {
                // Accounts with no user or screen name are skipped. Every account that is kept
                // must already have both Soarer and Official access tokens set.
                if (account != null && account.User != null && !String.IsNullOrEmpty(account.User.ScreenName))
                {
                    saveAccounts.Add(new AccountData()
                    {
                        Id = account.User.Id,
                        ScreenName = account.User.ScreenName,
                        Soarer = new Tokens()
                        {
                            Token = account.Soarer.AccessToken.Token,
                            TokenSecret = account.Soarer.AccessToken.TokenSecret,
                        },
                        Official = new Tokens()
                        {
                            Token = account.Official.AccessToken.Token,
                            TokenSecret = account.Official.AccessToken.TokenSecret,
                        },
                    });
                }
            }
            // The result always carries the running application's version, whatever version the
            // accounts were loaded under.
            return new AccountSettings()
            {
                Accounts = saveAccounts,
                Version = Utilities.ApplicationVersion,
            };
        }

        /// <summary>
        /// Returns null for a null list, whereas SaveAccountSettings treats a null input as empty.
        /// </summary>
        public static ICollection<Twitter.Account> LoadAccountSettings(List<AccountData> accounts)
        {
            if(accounts == null)
            {
                return null;
            }
            var loadAccounts = new List<Twitter.Account>();
            try
            {
                foreach(var account in accounts)
                {
                    // Null entries are skipped. Only the id and screen name of the user are
                    // restored.
                    if(account != null)
                    {
                        // Each account gets two clients of its own: one built from the ConsumerKey
                        // pair and one from the OfficialConsumerKey pair, each paired with its
                        // stored access token.
                        loadAccounts.Add(new Twitter.Account()
                        {
                            User = new TwitterUser()
                            {
                                Id = account.Id,
                                ScreenName = account.ScreenName,
                            },
                            Soarer = new Twitter.Service()
                            {
                                AccessToken = new OAuthAccessToken()
                                {
                                    Token = account.Soarer.Token,
                                    TokenSecret = account.Soarer.TokenSecret,
                                },
                                Client = new TwitterService(Properties.Resources.ConsumerKey, Properties.Resources.ConsumerSecret),
                            },
                            Official = new Twitter.Service()
                            {
                                AccessToken = new OAuthAccessToken()
                                {
                                    Token = account.Official.Token,
                                    TokenSecret = account.Official.TokenSecret,
                                },
                                Client = new TwitterService(Properties.Resources.OfficialConsumerKey, Properties.Resources.OfficialConsumerSecret),
                            },
                            Status = Twitter.LogInStatus.Processing,
                        });
                    }
                }
                return loadAccounts;
            }
            catch
            {
                // Any exception, such as an entry whose Soarer or Official tokens are null, stops
                // the loop and returns the accounts built so far, so later entries are dropped.
                return loadAccounts;
            }
        }
    }

    /// <summary>
    /// Stored form of one account: the user id, the screen name, and one token pair for each of the
    /// two services.
    /// </summary>
    public class AccountData
    {
        public long Id { get; set; }
        public string ScreenName { get; set; }
        public Tokens Soarer { get; set; }
        public Tokens Official { get; set; }
    }

    /// <summary>
    /// An access token and its secret, held as plain strings.
    /// </summary>
    public class Tokens
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }
}
