/*
 * Manages a pool of license entries kept in a shared general license file, alongside a per-machine
 * local user license file that records which pool entry this machine holds. The public GetLicense,
 * CheckLicense and ReleaseLicense calls first read the local file through OpenUserLicense. They
 * then open the shared file with OpenGeneralLicence, claim, verify or free an entry matched by
 * GUID, MAC and machine name, and write both files back with SaveGeneralLicense and
 * SaveUserLicense. Both files are read and written with a password string built from network
 * identity: the local machine name and MAC for the user file, and the server host name, optionally
 * its MAC, plus the share directory for the shared file. Work on the shared file runs under one
 * static lock and is retried while the network is down or the file is held open. ResetTimer and
 * CheckTimer form an inactivity timer that releases the held license once the configured span has
 * passed.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Ac.Mui;
using Ac.Products;
using RalnoDor.Revit.NetworkLicense.Applications;
using RalnoDor.Revit.NetworkLicense.Interfaces;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Utilities.AppDomainUtils;
using RalnoDor.Revit.NetworkLicense.Forms;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
	/// <summary>
	/// Class that is implements the licencing checkout.
	/// </summary>
	public class NetworkLicenseManager : ILicenseProvider, ILicenseTimer
	{
		#region Fields
			/// <summary>
			/// File name of local user license.
			/// It contains info about currently taken general license and relevant license state.
			/// </summary>
			public static string FileName_UserLicence = "UserLicense.lic";

			/// <summary>
			/// File name of general license.
			/// It is stored in shared library under NetworkLicense folder.
			/// </summary>
			public static string FileName_Licence = "License.lic";

			/// <summary>
			/// Attepmts number for connection to network and LAN server.
			/// In various situation IsNetworkAvalabile method retruns false.
			/// It needs more tries to check again.
			/// </summary>
			public static int Count_Attmepts = 3;
			/// <summary>
			/// Longest time a license may stay checked out, counted from the local DATETAKEN. Past
			/// it, CheckIfUserLicenseIsValid releases the entry and claims one again.
			/// </summary>
			public static TimeSpan UserLicenseExpireTimeSpan = TimeSpan.FromDays(30);

			/// <summary>
			/// Static, so every NetworkLicenseManager instance in the process shares one lock.
			/// Monitor locks are reentrant, so OpenGeneralLicence can lock again while GetLicense
			/// or ReleaseLicense already holds it on the same thread. The lock only orders threads
			/// of this process; IsFileLocked is the check made against other holders of the shared
			/// file.
			/// </summary>
			private static readonly object _myLock = new object();
		#endregion

		#region ILicenseProvider methods implementation
			/// <summary>
			/// Gets the license.
			/// </summary>
			/// <returns><c>true</c>, if license was gotten, <c>false</c> otherwise.</returns>
			/// <param name="package">Package.</param>
			/// <param name="component">Component.</param>
			public bool GetLicense(Package package, Component component)
			{
				bool result = false;
				string message = "";
				// GetUserLicenseFile may prompt for a license folder when the local file has no
				// LicensePath, so this call can show a dialog before any license work starts.
				UserLicence userLicense = GetUserLicenseFile();
					
				if (userLicense != null)
				{
					if (!string.IsNullOrEmpty(userLicense.LicensePath))
					{
						// There are three cases for a path that is set. A free local license with
						// a reachable path claims a pool entry. A free local license with no
						// network reports no-network. A taken local license is revalidated. A free
						// license whose path check fails while the network is up matches none of
						// these, and it keeps the path message written here by CheckLicensePath.
						if (!userLicense.Taken && NetworkLicenseLocationManager.CheckLicensePath(userLicense,out message))
						{
							result = GetLicense(ref userLicense, package,out message);
						}
                        else if(!userLicense.Taken && !Util.NewtorkUtilities.IsNetworkAvailable())
                        {
                            // This branch is reached only when CheckLicensePath failed above, so
                            // its message is replaced by the more specific no-network text.
                            result = false;
                            message = Localization.GetString("messageNoNetwork");
                        }

						else if(userLicense.Taken)
						{
							// CheckIfUserLicenseIsValid may itself release and claim the entry
							// again, so a taken license can come back under a different pool GUID.
							result = CheckIfUserLicenseIsValid(userLicense, package,out  message);
						}
					}
				}

                // On failure a dialog is always shown: the retrieved message inside a wrapping
                // template, or a generic text when no message was produced.
                if (!result)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageArgumentLicenceWasNotRetrieved"),message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(Localization.GetString("messageLicenceWasNotRetrieved"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    // On success the message is shown whenever the requesting component is the
                    // current one. For any other component it is shown only if it is not one of
                    // the two routine success texts, so those components stay quiet on an ordinary
                    // checkout.
                    if ((!string.IsNullOrEmpty(message) && component.Definition.Id == CurrentComponentId.Id)
                        || (!string.IsNullOrEmpty(message) && component.Definition.Id != CurrentComponentId.Id
                            && !message.Equals(Localization.GetString("messageUserHasLicence"))
                            && !message.Equals(Localization.GetString("messageLicenceWasRetrieved"))))
                    {
                        MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
					// result is true only when userLicense was non-null above. The run date is
					// stamped and the local file saved after every successful call.
					userLicense.LASTRUNDATE = DateTime.Now;
                    SaveUserLicense(userLicense);
                }
					

				return result;
			}

			/// <summary>
			/// Releases the license.
			/// </summary>
			/// <param name="fromIdle">If set to <c>true</c> from idle.</param>
			/// <param name="package">Package.</param>
			/// <param name="component">Component.</param>
            public void ReleaseLicense(bool fromIdle, Package package, Component component, bool showRealeasingMessage = true,bool showMessage = true)
			{
				// Reads the local file directly and, unlike GetLicense, does not prompt for a
				// missing license path.
				UserLicence userLicense = OpenUserLicense();
                string message = "";
				// A taken license with an empty LicensePath matches neither this branch nor the
				// else-if below, so it returns without any message.
				if (userLicense != null && !string.IsNullOrEmpty(userLicense.LicensePath) && userLicense.Taken)
				{
                    // Only the directory is tested here. The file's own existence is checked later
                    // inside OpenGeneralLicence.
                    if (Directory.Exists(Path.GetDirectoryName(userLicense.LicensePath)))
                    {
                        ReleaseLicense(userLicense, package, out message);
                        if (!string.IsNullOrEmpty(message) & showRealeasingMessage)
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        // When the share directory cannot be reached, nothing is released.
                        // CheckLicensePath only produces the explanation that is shown.
                        NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
                        if (!string.IsNullOrEmpty(message) & showRealeasingMessage)
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
				}
				else if (userLicense == null || !userLicense.Taken)
				{
					// The idle timer calls this with fromIdle true, which suppresses the
					// you-do-not-have-a-licence dialog.
					if (showMessage && !fromIdle)
					{
						MessageBox.Show(Localization.GetString("messageYouDoNotHaveLicence"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}

			/// <summary>
			/// Checks the license.
			/// </summary>
            /// <param name="package">Package.</param>
            /// <param name="component">Component.</param>
            /// <returns><c>true</c>, if license was checked, <c>false</c> otherwise.</returns>
			public bool CheckLicense(Package package, Component component, out string message)
			{
				bool result = false;
				message = "";
				// A null local file ends the check with the configure-path message, because
				// OpenUserLicense returns null whenever no usable identity or file could be read.
				UserLicence userLicense = OpenUserLicense();
				if (userLicense == null)
				{
					message = Localization.GetString("messageConfigureLicencePath");
					return false;
				}
						
				// This starts from the local Taken flag. The shared file can still turn result to
				// false below when it shows no entry taken at all.
				if(userLicense != null && userLicense.Taken)
				{
					result = true;
				}
				// Without a LicensePath only the Taken flag decides the result, and message stays
				// empty apart from the prefix added at the end.
				if (!string.IsNullOrEmpty(userLicense.LicensePath))
				{
					int freeLicenses = 0;
					GeneralLicense generalLicense = OpenGeneralLicence(userLicense.LicensePath);
					if (generalLicense != null && generalLicense.UserLicenses != null)
					{
						// A shared file built for other packages stops the check before any
						// counting or saving.
						if (!PackageComparer.IsEqual(generalLicense.Packages, package))
						{
							message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
							return false;
						}

						// For an expired shared license, LASTRUNDATE is stamped and the file saved
						// with check false, so the throwaway Guid passed along is never examined.
						if (NetworkLicenseExpirationManager.IsExpired(generalLicense.DATECREATED,generalLicense.LASTRUNDATE,generalLicense.DayValidUntil))
						{
                            generalLicense.LASTRUNDATE = DateTime.Now;
                            SaveGeneralLicense(userLicense.LicensePath, generalLicense, Guid.NewGuid(), false);
							message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath), generalLicense.DayValidUntil.Year.ToString() + "-" + generalLicense.DayValidUntil.Month.ToString() + "-" + generalLicense.DayValidUntil.Day.ToString());
							return false;				
						}

						// Counts untaken entries. For example, 5 entries with 2 taken give
						// freeLicenses 3, shown as 3 of 5 available.
						foreach(UserLicence ul in generalLicense.UserLicenses)
						{
							if (!ul.Taken)
							{
								freeLicenses++;
							}
						}
						// When every entry is free, no pool entry can belong to this machine, so
						// the local claim is cleared through ReleaseLicense and result is forced
						// to false even if the local file said Taken.
						if (freeLicenses == generalLicense.UserLicenses.Count)
						{
							ReleaseLicense(userLicense,package, out message);
							result = false;
						}
                        string availableLicensesString = freeLicenses.ToString();
                        string totalLicensesString = generalLicense.UserLicenses.Count.ToString();
                        // In the unlimited edition both counts are replaced by the unlimited
                        // caption, while the free-license logic above still runs on the real
                        // counts.
                        if (LicenceReleaseSettingsManager.IsUnlimitedVersion())
                        {
                            availableLicensesString = Localization.GetString("globalCaptionUnlimited");
                            totalLicensesString = Localization.GetString("globalCaptionUnlimited");
                        }
                        message = string.Format(Localization.GetString("messageAvailableLicences"), availableLicensesString, totalLicensesString);
					}
					else
					{
						// A shared file that opened but has null UserLicenses leaves message
						// empty. Only a null file adds the path diagnosis.
						if (generalLicense == null)
						{
							NetworkLicenseLocationManager.CheckLicensePath(userLicense,out message);
						}
					}
				}

				// message now holds the availability text or a path diagnosis, and the has-licence
				// line is put in front of it.
				if (result)
				{
					message = Localization.GetString("messageUserHasLicence") + "\n" + message;
				}

				return result;			
			}

            /// <summary>
            /// Idle event occurs when user not long in using products.
            /// That time user must checkin the taken license for other users.
            /// </summary>
            public void ResetTimer()
            {
                try
                {
					// If reading the settings throws, the catch keeps the previous span (60
					// minutes before any successful read) and also skips the start-time update.
					_maxTimeSpan = LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity;
                    // ResetTimer must run before CheckTimer. Otherwise _startTime is still
                    // DateTime.MinValue and the first check finds the span long passed and
                    // releases at once.
                    _startTime = DateTime.UtcNow;
                }
                catch
                {

                }
            }

            /// <summary>
            /// Checks if max time span elapsed.
            /// </summary>
            public void CheckTimer()
            {
                try
                {
                    // UTC is used on both sides, so changes to the local clock offset do not shift
                    // the idle measurement.
                    TimeSpan diff = DateTime.UtcNow.Subtract(_startTime);
                    // Compares in fractional hours. With a 60-minute span the limit is 1.0, and
                    // after 61 minutes diff is about 1.017, so the license is released.
                    if (diff.TotalHours >= _maxTimeSpan.TotalHours)
                    {
                        ResetTimer();
                        // The timer is restarted before releasing, so the next idle period is
                        // measured from this release. The call passes fromIdle true and
                        // showRealeasingMessage false, so no dialog appears for the normal
                        // release.
                        ReleaseLicense(true, CurrentPackage.Package, CurrentComponent.Component, false, true);
                    }
                }
                catch
                {

                }
            }
			#endregion

		#region Additional methods

			/// <summary>
			/// Checks if entry in local user license file is valid.
			/// </summary>
			/// <returns><c>true</c>, if the user license is valid, <c>false</c> otherwise.</returns>
			/// <param name="userLicense">User license.</param>
			/// <param name="package">Package.</param>
			/// <param name="message">Message.</param>
			private bool CheckIfUserLicenseIsValid(UserLicence userLicense, Package package, out string message)
            {
                message = "";
				// A null userLicense skips every check and falls through to report that the user
				// has a licence.
				if (userLicense != null)
				{
					string pathMessage = "";

					// If the shared path cannot be reached, all pool checks are skipped and
					// validity rests only on the local dates below. A taken license therefore
					// keeps working offline until it expires or passes UserLicenseExpireTimeSpan.
					if (NetworkLicenseLocationManager.CheckLicensePath(userLicense,out pathMessage))
					{
						GeneralLicense generalLicense = OpenGeneralLicence(userLicense.LicensePath);
						if (generalLicense != null)
						{
							if (!PackageComparer.IsEqual(generalLicense.Packages, package))
							{
								message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
								return false;
							}

							if (NetworkLicenseExpirationManager.IsExpired(generalLicense.DATECREATED,generalLicense.LASTRUNDATE,generalLicense.DayValidUntil))
							{
								message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath), generalLicense.DayValidUntil.Year.ToString()+"-"+generalLicense.DayValidUntil.Month.ToString()+"-"+generalLicense.DayValidUntil.Day.ToString());
								return false;				
							}

							// found starts true and stays true only when no entry carries this
							// GUID, which means the local claim points at nothing in the pool.
							if (generalLicense.UserLicenses != null)
							{
								bool differentPCMACorPCName = false;
								bool entryNotFound = false;
								bool found = true;
								foreach(UserLicence ul in generalLicense.UserLicenses)
								{
									// This case needs both MAC and machine name to differ. An
									// entry with the same GUID that is taken but differs in only
									// one of the two matches no branch, so the loop goes on and
									// found can stay true.
									if (ul.GUID == userLicense.GUID && ul.Taken && !ul.PCMAC.Equals(userLicense.PCMAC) && !ul.PCNAME.Equals(userLicense.PCNAME))
									{
										userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                        userLicense.LASTRUNDATE = DateTime.Now;
										userLicense.GUID = Guid.Empty;
										userLicense.Taken = false;
										differentPCMACorPCName = true;
										found = false;
										break;
									}
									else if (ul.GUID == userLicense.GUID && !ul.Taken)
									{
										// The pool entry with this GUID was freed elsewhere, so
										// the local claim is stale and is cleared before a claim
										// is made again.
										entryNotFound = true;																		
										userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                        userLicense.LASTRUNDATE = DateTime.Now;
										userLicense.GUID = Guid.Empty;
										userLicense.Taken = false;
										found = false;
										break;
									}
									else if (ul.GUID == userLicense.GUID && ul.Taken && ul.PCMAC.Equals(userLicense.PCMAC) && ul.PCNAME.Equals(userLicense.PCNAME))
									{
										// The only agreeing case: the entry is taken by this same
										// MAC and name. No flag is set, so the code skips the
										// reclaim block and continues to the date checks.
										found = false;
										break;
									}

								}
								
								// Each of the three stale cases clears the local claim, saves it,
								// and then claims a free entry through GetLicense. The result of
								// that claim becomes the result here.
								if (differentPCMACorPCName || entryNotFound || found)
								{
                                    // The no-entry case is cleared here because the loop never
                                    // reached a branch that clears it.
                                    if (found)
                                    {
                                        userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                        userLicense.LASTRUNDATE = DateTime.Now;
                                        userLicense.GUID = Guid.Empty;
                                        userLicense.Taken = false;
                                    }
									
									SaveUserLicense(userLicense);
									// GetLicense receives the cleared license by ref, so on
									// success userLicense refers to the freshly reread local file.
									if (!GetLicense(ref userLicense, package, out message))
									{
										return false;
									}
									return true;
								}
							}
						}
					}

					// Local expiry is judged from DATETAKEN, LASTRUNDATE and DayValidUntil, the
					// last copied from the shared file on every claim or validation.
					if (NetworkLicenseExpirationManager.IsExpired(userLicense.DATETAKEN,userLicense.LASTRUNDATE, userLicense.DayValidUntil))
					{
                        if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out pathMessage))
                        {
							// The release goes through the instance held by
							// NetworkLicenseManager_Runner with the default flags, so its
							// releasing message can appear before the expired message returned
							// here.
							NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component);
                        }
						
						message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath), userLicense.DayValidUntil.Year.ToString()+"-"+userLicense.DayValidUntil.Month.ToString()+"-"+userLicense.DayValidUntil.Day.ToString());
						return false;				
					}

					// For example, a license taken 31 days ago passes the 30-day
					// UserLicenseExpireTimeSpan, so it is released silently and claimed again.
					if (NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(userLicense.DATETAKEN, UserLicenseExpireTimeSpan))
					{
						if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out pathMessage))
						{
							// showRealeasingMessage false hides the release notice, which is
							// routine here.
							NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, false, true);
						}
						
						// The local object passed here still holds its pre-release fields. On
						// failure, the claim message is wrapped in the local-time-expired
						// template.
						if (!GetLicense(ref userLicense, package, out message))
						{
							message = string.Format(Localization.GetString("messageLocalLicenceTimeExpired"), message);
							return false;
						}

						return true;
					}
				}
				message = Localization.GetString("messageUserHasLicence");
                return true;
            }

			/// <summary>
			/// Gets the license with updating processes and locking thread.
			/// </summary>
			/// <returns><c>true</c>, if license was gotten, <c>false</c> otherwise.</returns>
			/// <param name="userLicense">User license.</param>
			/// <param name="package">Package.</param>
			/// <param name="message">Message.</param>
			private bool GetLicense(ref UserLicence userLicense, Package package, out string message)
			{
				message = "";

				try
				{
					// The whole read, choose and write sequence on the shared file runs under the
					// lock, so two threads of this process cannot claim the same free entry.
					lock(_myLock)
					{						
						string pathMessage = "";
						if (NetworkLicenseLocationManager.CheckLicensePath(userLicense, out pathMessage))
						{						
							GeneralLicense generalLicense = OpenGeneralLicence(userLicense.LicensePath);	
							if (generalLicense != null)
							{
								if (!PackageComparer.IsEqual(generalLicense.Packages, package))
								{
									message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
									return false;
								}
                                if (NetworkLicenseExpirationManager.IsExpired(generalLicense.DATECREATED, generalLicense.LASTRUNDATE, generalLicense.DayValidUntil))
                                {
                                    generalLicense.LASTRUNDATE = DateTime.Now;
                                    SaveGeneralLicense(userLicense.LicensePath, generalLicense, Guid.NewGuid(), false);
                                    message = string.Format(Localization.GetString("messageLicenceExpired"), Path.GetFileName(userLicense.LicensePath), generalLicense.DayValidUntil.Year.ToString() + "-" + generalLicense.DayValidUntil.Month.ToString() + "-" + generalLicense.DayValidUntil.Day.ToString());
                                    return false;
                                }
               

								// Records whether a free entry was claimed in the loop below.
								bool localSearch = false;

								Guid currentUserGUID = userLicense.GUID;
								string pcMac = userLicense.PCMAC;
								string pcName = userLicense.PCNAME;
								// Looks for an entry already bound to this machine: same GUID, MAC
								// and name. The Taken flag is not part of the filter.
								IEnumerable<UserLicence> ienumerableLicences = generalLicense.UserLicenses.Where(u => u.GUID == currentUserGUID && u.PCMAC.Equals(pcMac) && u.PCNAME.Equals(pcName));
							                      
								if(ienumerableLicences != null && ienumerableLicences.Count() > 0)
								{
                                    // Reusing an existing entry only rewrites the local file. The
                                    // shared file is not saved, and the original DATETAKEN is
                                    // kept, so the 30-day checkout limit keeps counting from the
                                    // first claim.
                                    UserLicence currentUserLicence = ienumerableLicences.First();
                                    userLicense.GUID = currentUserLicence.GUID;
                                    userLicense.Taken = true;
                                    userLicense.DATETAKEN = currentUserLicence.DATETAKEN;
                                    userLicense.LASTRUNDATE = DateTime.Now;
                                    userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                    SaveUserLicense(userLicense);
									message = Localization.GetString("messageLicenceWasRetrieved");
                                    return true;
								}	


								// Claims the first untaken entry in list order. Both the pool
								// entry and the local license get the identity and timestamps, and
								// the local side takes the entry's GUID.
								foreach(UserLicence ul in generalLicense.UserLicenses)
								{
									if (!ul.Taken)
									{
										localSearch = true;
										ul.Taken = true;
										ul.PCMAC = userLicense.PCMAC;
										ul.PCNAME = userLicense.PCNAME;
										ul.USERNAME = userLicense.USERNAME;
										ul.DATETAKEN = DateTime.Now;
                                        generalLicense.LASTRUNDATE = DateTime.Now;
										userLicense.GUID = ul.GUID;
										userLicense.Taken = true;
										userLicense.DATETAKEN = DateTime.Now;
                                        userLicense.LASTRUNDATE = DateTime.Now;
										userLicense.DayValidUntil = generalLicense.DayValidUntil;
										break;
									}		
								}
									
								if (localSearch)
								{
                                    // currentUserGUID is the GUID the local file held before this
                                    // claim. SaveGeneralLicense writes only if that GUID has no
                                    // entry in the reread shared file or its entry is untaken.
                                    // Otherwise false is returned with message still empty.
                                    if (SaveGeneralLicense(userLicense.LicensePath, generalLicense, currentUserGUID))
                                    {
										SaveUserLicense(userLicense);
                                        // Reloads from disk so the caller's ref variable holds
                                        // exactly what was saved. If OpenUserLicense fails, it
                                        // becomes null.
                                        userLicense = OpenUserLicense();
                                        message = Localization.GetString("messageLicenceWasRetrieved");
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
								}
								else
								{
									// Every entry was taken, so nothing is written.
									message = Localization.GetString("messageNoFreeLicenseAvailable");
									return false;
								}
							}
							else
							{
								NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
								return false;
							}
						}
						else
						{
							message += pathMessage;
							return false;
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception inside the lock, including one thrown while serializing the
					// shared file, ends up as this message and a false result.
					message = ex.Message;
					return false;
				}
			}

			/// <summary>
			/// Releases the license with updating processes and locking thread.
			/// </summary>
			/// <param name="userLicense">User license.</param>
			/// <param name="package">Package.</param>
			/// <param name="message">Message.</param>
			private void ReleaseLicense(UserLicence userLicense, Package package, out string message)
			{
				message = string.Empty;
				try
				{
					// The same lock as GetLicense, so a release never interleaves with a claim in
					// this process.
					lock(_myLock)
					{					
						GeneralLicense generalLicense = OpenGeneralLicence(userLicense.LicensePath);
						if (generalLicense != null)
						{
							if (!PackageComparer.IsEqual(generalLicense.Packages, package))
							{
								message = string.Format(Localization.GetString("messageLicenceFileIsNotForThisProduct"), Path.GetFileName(userLicense.LicensePath));
								return;
							}

							bool found = false;
							bool entryNotFound = false;
							bool found1 = true;
							// Only the first entry whose GUID matches is handled, because the loop
							// breaks after it.
							foreach(UserLicence ul in generalLicense.UserLicenses)
							{
								if (ul.GUID == userLicense.GUID)
								{
									// The pool entry is freed and its identity fields are blanked
									// only when this machine still holds it by MAC and name.
									if (ul.Taken && ul.PCMAC.Equals(userLicense.PCMAC) && ul.PCNAME.Equals(userLicense.PCNAME))
									{
										found = true;
										ul.Taken = false;
										ul.PCMAC = string.Empty;
										ul.PCNAME = string.Empty;
										ul.USERNAME = string.Empty;
									}
									else
									{
										// The GUID matched, but the entry is free or held by
										// another machine. Only the local claim is dropped, and
										// the shared file is left as it is.
										entryNotFound = true;
									}
								
									// The local license is cleared in either case. From this line
									// on userLicense.GUID is Guid.Empty, and that value is what
									// the save below passes as the guid to check.
									userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                    userLicense.LASTRUNDATE = DateTime.Now;
									userLicense.GUID = Guid.Empty;
									userLicense.Taken = false;
									found1 = false;
									break;
								}
							}
							
							// The local file is saved only after the shared file write succeeds.
							// If that write fails, the local claim stays on disk and message stays
							// empty.
							if (found && SaveGeneralLicense(userLicense.LicensePath, generalLicense, userLicense.GUID))
							{
								SaveUserLicense(userLicense);
								message = Localization.GetString("messageLicenceWasReleased");
							}
								
							// For a GUID match held elsewhere, only the local file is saved, and
							// success is still reported.
							if (entryNotFound)
							{
								SaveUserLicense(userLicense);
								message = Localization.GetString("messageLicenceWasReleased");
							}

							// found1 stays true only when no entry matched the GUID. The local
							// claim is then cleared without touching the shared file.
							if (found1)
							{
								userLicense.DayValidUntil = generalLicense.DayValidUntil;
                                userLicense.LASTRUNDATE = DateTime.Now;
								userLicense.GUID = Guid.Empty;
								userLicense.Taken = false;

								SaveUserLicense(userLicense);
								message = Localization.GetString("messageLicenceWasReleased");
							}
						}
						else
						{
							NetworkLicenseLocationManager.CheckLicensePath(userLicense, out message);
						}
					}
				}
				catch(Exception ex)
				{
					// Errors in opening, saving or comparing are turned into a formatted message
					// and not rethrown, so the public ReleaseLicense only shows them.
					message = string.Format(Localization.GetString("messageUnexpectedErrorDuringLicenceRelease"), ex.Message);
				}
			}	

            /// <summary>
            /// The idle start moment in UTC, set by ResetTimer and read by CheckTimer.
            /// </summary>
            private DateTime _startTime;
            /// <summary>
            /// Idle span used until ResetTimer loads ReleaseAfterInactivity from settings.
            /// </summary>
            private TimeSpan _maxTimeSpan = TimeSpan.FromMinutes(60);

			/// <summary>
            /// Opens the general licence.
            /// </summary>
            /// <returns>The general licence.</returns>
            /// <param name="licensePath">License path.</param>
            internal GeneralLicense OpenGeneralLicence(string licensePath)
            {
                GeneralLicense result = new GeneralLicense();
                // A missing share directory or file returns null at once, with no retries and no
                // dialog.
                if(Directory.Exists(Path.GetDirectoryName(licensePath)) && File.Exists(licensePath))
                {
                    lock(_myLock)
                    {
                        try
                        {							
							int connectionAttempts = 0;
							// Passes where the network is down or the file is locked increment
							// connectionAttempts. After passes 0, 1 and 2 fail, the pass with 3
							// (Count_Attmepts by default) shows the path diagnosis and returns
							// null. There is no wait between passes.
							while (true)
							{
								if (connectionAttempts < 0) connectionAttempts = 0;

								// IsFileLocked needs exclusive read-write access, so any other
								// open handle on the shared file, from this or another machine,
								// counts as a failed pass.
								if (connectionAttempts < Count_Attmepts && Util.NewtorkUtilities.IsNetworkAvailable() && !IsFileLocked(licensePath))
								{								
									string password = string.Empty;

									string licenceComputerName = "";

                                    int connectionAttempts1 = 0;
                                    string licenceComputerMAC = "00-00-00-00-00-00";
                                    // Looks up the server identity from the share path. While the
                                    // MAC is one of the two rejected MAC strings, the lookup
                                    // repeats: up to Count_Attmepts extra times, four lookups in
                                    // total by default.
                                    while (true)
                                    {
                                        if(StartUp.useMacForEncryption)
                                        {
                                            licenceComputerMAC = Util.NewtorkUtilities.GetServerMACFromLanSharePath(licensePath,out licenceComputerName);
                                        }
                                        else
                                        {
                                            Util.NewtorkUtilities.GetHostNameFromLanSharePath(licensePath, out licenceComputerName);
                                        }

                                        if (StartUp.useMacForEncryption && !string.IsNullOrEmpty(licenceComputerMAC) && (licenceComputerMAC.Equals("00-00-00-00-00-00") || licenceComputerMAC.Equals("00-00-00-00-00-00-00-E0")) && connectionAttempts1 < Count_Attmepts)
                                        {
                                            connectionAttempts1++;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }


                                    // The password is the concatenation of server MAC (only when
                                    // useMacForEncryption is set), server host name and share
                                    // directory. For example, host SRV and file
                                    // \\SRV\Lic\License.lic without MAC give "SRV" plus
                                    // "\\SRV\Lic". SaveGeneralLicense builds the same string, and
                                    // the two must stay identical.
                                    if (StartUp.useMacForEncryption)
                                    {
                                        password = password + licenceComputerMAC + licenceComputerName + Path.GetDirectoryName(licensePath);
                                    }
                                    else
                                    {
                                        password = password + licenceComputerName + Path.GetDirectoryName(licensePath);
                                    }

                                    if (StartUp.useMacForEncryption)
                                    {
                                        // A missing host name, or a MAC still rejected after the
                                        // retries, gives a could-not-be-opened dialog and null
                                        // instead of an attempt to read with an incomplete
                                        // password.
                                        if (!string.IsNullOrEmpty(licenceComputerMAC) && !licenceComputerMAC.Equals("00-00-00-00-00-00") && !licenceComputerMAC.Equals("00-00-00-00-00-00-00-E0") && !string.IsNullOrEmpty(licenceComputerName))
                                        {
                                            result = (GeneralLicense)ApplicationData.DeserializeLicenceFromPath(result.GetType(), licensePath, password);
                                        }
                                        else
                                        {
                                            MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            return null;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(licenceComputerName))
                                        {
                                            result = (GeneralLicense)ApplicationData.DeserializeLicenceFromPath(result.GetType(), licensePath, password);
                                        }
                                        else
                                        {
                                            MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            return null;
                                        }
                                    }

                                    return result;
								}
								else if (connectionAttempts >= Count_Attmepts)
								{
									// CheckLicensePath is called here with the path string, not a
									// UserLicence, only to produce a message for the user.
									string message = "";
									NetworkLicenseLocationManager.CheckLicensePath(licensePath, out message);
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
									return null;
								}

								connectionAttempts++;
							}
                        }
                        catch
                        {
                            // Any exception while resolving identity or reading is swallowed, and
                            // the caller sees a null result.
                            result = null;
                        }
                    }
                }
                else
                {
                    result = null;
                }

                return result;
            }

            /// <summary>
            /// Saves the general licence.
            /// </summary>
            /// <param name="licensePath">License path.</param>
            /// <param name="gl">Gl.</param>
            private bool SaveGeneralLicense(string licensePath,GeneralLicense gl, Guid guid, bool check = true)
            {
				int connectionAttempts = 0;
				while (true)
				{
					if (connectionAttempts < 0) connectionAttempts = 0;
					// Uses the same retry rule as OpenGeneralLicence: up to Count_Attmepts passes,
					// each needing network and an unlocked file, and then the path diagnosis with
					// false.
					if (connectionAttempts < Count_Attmepts && Util.NewtorkUtilities.IsNetworkAvailable() && !IsFileLocked(licensePath))
					{
                        // The free-entry check rereads the shared file through OpenGeneralLicence
                        // before this write. Callers that pass check false skip it, and their guid
                        // argument is then not used.
                        if (check && !CheckIfEntryInGeneralLicenseIsFree(licensePath, guid))
                        {
							return false;
                        }
						string password = string.Empty;

						string licenceComputerName = "";

                        int connectionAttempts1 = 0;
                        string licenceComputerMAC = "00-00-00-00-00-00";
                        // Resolves the server identity the same way as OpenGeneralLicence, so the
                        // written file can be read back with the same password.
                        while (true)
                        {
                            if(StartUp.useMacForEncryption)
                            {
                                licenceComputerMAC = Util.NewtorkUtilities.GetServerMACFromLanSharePath(licensePath,out licenceComputerName);
                            }
                            else
                            {
                                Util.NewtorkUtilities.GetHostNameFromLanSharePath(licensePath, out licenceComputerName);
                            }

                            if (StartUp.useMacForEncryption && !string.IsNullOrEmpty(licenceComputerMAC) && (licenceComputerMAC.Equals("00-00-00-00-00-00") || licenceComputerMAC.Equals("00-00-00-00-00-00-00-E0")) && connectionAttempts1 < Count_Attmepts)
                            {
                                connectionAttempts1++;
                            }
                            else
                            {
                                break;
                            }
                        }


                        if (StartUp.useMacForEncryption)
                        {
                            password = password + licenceComputerMAC + licenceComputerName + Path.GetDirectoryName(licensePath);
                        }
                        else
                        {
                            password = password + licenceComputerName + Path.GetDirectoryName(licensePath);
                        }

                        // The same identity rules as reading. An incomplete identity gives a
                        // dialog and false, and nothing is written.
                        if (StartUp.useMacForEncryption)
                        {
                            if (!string.IsNullOrEmpty(licenceComputerMAC) && !licenceComputerMAC.Equals("00-00-00-00-00-00") && !licenceComputerMAC.Equals("00-00-00-00-00-00-00-E0") && !string.IsNullOrEmpty(licenceComputerName))
                            {
                                // LASTRUNDATE is stamped just before every write, so callers that
                                // set it themselves have their value replaced by this later time.
                                gl.LASTRUNDATE = DateTime.Now;
                                ApplicationData.SerializeLicenseXmlWithPath(gl, licensePath, password);
                            }
                            else
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(licenceComputerName))
                            {
                                gl.LASTRUNDATE = DateTime.Now;
                                ApplicationData.SerializeLicenseXmlWithPath(gl, licensePath, password);
                            }
                            else
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                        }

						// true means the serializer returned. Exceptions it throws are not caught
						// here and reach the caller.
						return true;
					}
					else if (connectionAttempts >= Count_Attmepts)
					{
						// The message only explains why the path failed. The return value false is
						// what callers act on.
						string message = "";
						NetworkLicenseLocationManager.CheckLicensePath(licensePath, out message);
                        if (!string.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
						return false;
					}

					connectionAttempts++;
				}
            }

            /// <summary>
            /// Checks if in General License entry for specific GUID is free
            /// </summary>
            /// <param name="licensePath"></param>
            /// <param name="guid"></param>
            public bool CheckIfEntryInGeneralLicenseIsFree(string licensePath, Guid guid)
            {
                try
                {
                    GeneralLicense gl = OpenGeneralLicence(licensePath);
                    if (gl != null && gl.UserLicenses != null)
                    {
                        // GUIDs are compared through their string forms.
                        IEnumerable<UserLicence> uls = gl.UserLicenses.Where(us => us.GUID.ToString().Equals(guid.ToString()));
                        // No entry with this GUID counts as free, so a GUID that is not in the
                        // pool, for example a cleared local GUID, passes.
                        if(uls == null || (uls != null && uls.Count() == 0))
                        {
                            return true;
                        }
                        else if(uls != null && uls.Count() > 0)
                        {
                            // Only the first entry with the GUID is looked at. It is free when
                            // Taken is false.
                            UserLicence ul = uls.First();
                            if(ul != null)
                            {
                                if (!ul.Taken)
                                {
                                    return true;
                                }
                            }
                        }         
                    }
                }
                catch
                {

                }

                // A taken entry, an unreadable file (null from OpenGeneralLicence) and any
                // exception all report not free.
                return false;
            }

            /// <summary>
            /// Opens the local license file.
            /// </summary>
            /// <returns>The user license.</returns>
            public static UserLicence OpenUserLicense()
            {
				// Static, because the local file depends only on this machine's identity and not
				// on any manager state.
				UserLicence result = new UserLicence();
                try
                {
					int connectionAttmepts = 0;
					string machineName;
					string mac;
					List<string> macs;
					string param;

					// Takes the first MAC of an interface that is up, and falls back to interfaces
					// that are down. The chosen value therefore depends on the order
					// GetAllLocalMACs returns.
					while (true)
					{
						machineName = Environment.MachineName;
						mac = "";
						macs = Util.NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);
						if (macs != null && macs.Count > 0)
						{
							mac = macs.First();
						}

						if (string.IsNullOrEmpty(mac))
						{
							macs = Util.NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down);
							if (macs != null && macs.Count > 0)
							{
								mac = macs.First();
							}
						}

						// param is machine name plus MAC, for example "PC01" and
						// "AA-BB-CC-DD-EE-FF" give "PC01AA-BB-CC-DD-EE-FF". SaveUserLicense builds
						// the same value, so a change to either derivation must be made in both.
						param = machineName + mac;


						// The lookup is repeated only while the MAC is one of the two rejected
						// strings. An empty MAC ends the loop at once and then fails the check
						// below.
						if (!string.IsNullOrEmpty(mac) && (mac.Equals("00-00-00-00-00-00") || mac.Equals("00-00-00-00-00-00-00-E0")) && connectionAttmepts < Count_Attmepts)
						{
							connectionAttmepts++;
						}
						else
						{
							break;
						}
					}

                    // With no usable MAC the file is not read at all: a dialog is shown and null
                    // is returned.
                    if (!string.IsNullOrEmpty(machineName) && !string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0"))
                    {
                        // Whatever the deserializer returns is passed on as it is. Callers treat
                        // null as no local license.
                        result = (UserLicence)ApplicationData.DeserializeLicenseXml(result.GetType(), FileName_UserLicence, param, machineName);
                    }
                    else
                    {
                        MessageBox.Show(Localization.GetString("messageUserLicenceCouldNotBeOpened"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Read errors are reported in a dialog and turned into null, so callers never
                    // see the exception.
                    MessageBox.Show(string.Format(Localization.GetString("messageErrorCouldNotReadUserLicenceFile"), ex.Message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    result = null;
                }

                return result;
            }

            /// <summary>
            /// Saves the local user license.
            /// </summary>
            /// <param name="userLicense">User license.</param>
            public static void SaveUserLicense(UserLicence userLicense)
            {
                // A null license is ignored without any message.
                if (userLicense != null)
                {
					int connectionAttmepts = 0;
					string machineName;
					string mac;
					List<string> macs;
					string param;

					while (true)
					{
						machineName = Environment.MachineName;
						mac = "";
						macs = Util.NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);
						if (macs != null && macs.Count > 0)
						{
							mac = macs.First();
						}

						if (string.IsNullOrEmpty(mac))
						{
							macs = Util.NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down);
							if (macs != null && macs.Count > 0)
							{
								mac = macs.First();
							}
						}


						if (!string.IsNullOrEmpty(mac) && (mac.Equals("00-00-00-00-00-00") || mac.Equals("00-00-00-00-00-00-00-E0")) && connectionAttmepts < Count_Attmepts)
						{
							connectionAttmepts++;
						}
						else
						{
							break;
						}
					}

					param = machineName + mac;

                    // An incomplete identity gives a dialog and skips the save, so the local file
                    // keeps its previous contents.
                    if (!string.IsNullOrEmpty(machineName) && !string.IsNullOrEmpty(mac) && !mac.Equals("00-00-00-00-00-00") && !mac.Equals("00-00-00-00-00-00-00-E0"))
                    {
                        try
                        {
                            // Write errors are swallowed, so callers cannot tell whether the local
                            // file was updated.
                            ApplicationData.SerializeLicence(userLicense, FileName_UserLicence, param);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        MessageBox.Show(Localization.GetString("messageUserLicenceCouldNotBeOpened"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }

            /// <summary>
            /// Gets the user license file.
            /// </summary>
            /// <returns>The user license file.</returns>
            public UserLicence GetUserLicenseFile()
            {
                // OpenUserLicense can already have shown its own error dialog before this returns
                // null.
                UserLicence ul = OpenUserLicense();
                if(ul != null)
                {
                    // May prompt for and store a license folder, and it updates ul by ref.
                    CheckIfUserLicenseFileContainsPathToLicenseFile(ref ul);
                }

                return ul;
            }


            /// <summary>
            /// Checks if user license file contains path to license file
            /// </summary>
            /// <param name="userLicense"></param>
            private void CheckIfUserLicenseFileContainsPathToLicenseFile(ref UserLicence userLicense)
            {
                try
                {
                    // A null license is replaced with a default one. If creating it throws, a
                    // dialog is shown and userLicense stays null.
                    if (userLicense == null)
                    {
                        try
                        {
							userLicense = UserLicence.CreateDefaultUserLicense();                        
                        }
                        catch(Exception ex)
                        {
							MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError"), ex.Message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }

                    // The folder prompt appears only when LicensePath is empty. Any exception in
                    // this method is swallowed.
                    if (userLicense != null && string.IsNullOrEmpty(userLicense.LicensePath))
                    {
                        // An empty answer from the prompt leaves the path unset, so GetLicense
                        // then skips all license work.
                        string path = LicenseLocationForm.PromptForLicenceFolder("");
                        if (!string.IsNullOrEmpty(path))
                        {
                            NetworkLicenseLocationManager.SetNetworkLicenceLocation(userLicense, path);                            
                        }
                    }
                }
                catch
                {

                }
            }

            /// <summary>
            /// Checks if file is locked.
            /// </summary>
            /// <returns><c>true</c>, if file locked was ised, <c>false</c> otherwise.</returns>
            /// <param name="filePath">File path.</param>
            public static bool IsFileLocked(string filePath)
            {
                FileInfo fi = new FileInfo(filePath);
                FileStream fileStream = null;
                try
                {
                    // Requests exclusive read-write access. Success means no other handle is open,
                    // and the stream is closed in finally.
                    fileStream = fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                catch(IOException)
                {
                    // FileNotFoundException derives from IOException, so a missing file also
                    // counts as locked. Other exceptions, such as access denied, are not caught
                    // here and reach the caller.
                    return true;
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }

                return false;
            }
		#endregion
    }
}
