/*
 * Finishes each thumbnail download and each product-detail response in a sync pass. A finished
 * download is matched to its pending product by key, moved into the grid thumbnail folder and
 * recorded in the database, and then a product-added event is raised. Failed downloads are logged
 * and counted so the next packet can start or the sync can end. Product-detail JSON becomes
 * Product entries in the master list, whose size decides what follows. UI and database work is run
 * through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.events;
using evranex.com.magic.vo;
using evranex.com.utils;
using model.com.magic.model;

namespace evranex.com.magic.model
{
	public partial class ServiceManager
	{
		private void UpdateCompleted(object sender, FileDownloadCompletedEventArgs e)
		{
			KeyValuePair<string, Product> objProductInfo = default(KeyValuePair<string, Product>);
			DownloadParams param = (DownloadParams)e.UserToken;
			try
			{
				DownloadFileAsyncExtended p = (DownloadFileAsyncExtended)sender;
				// Unhook both handlers so a finished client raises nothing further and can be
				// dropped from the active-client list.
				p.DownloadProgressChanged -= DownloadProgressChanged;
				p.DownloadCompleted -= UpdateCompleted;
				if (_objWebClients.IndexOf(p) > -1)
				{
					_objWebClients.Remove(p);
				}
				foreach (KeyValuePair<string, Product> x in _lstThumbailUpdate)
				{
					if (x.Key == param.ExtraInfo)
					{
						objProductInfo = x;
						// Removing inside the foreach is followed at once by break, so the
						// enumerator never advances over the changed list.
						_lstThumbailUpdate.Remove(objProductInfo);
						break;
					}
				}
				// A byte mismatch or an empty total counts as a failure, so 0 of 0 bytes is logged
				// as an error rather than treated as a finished file.
				if (param.ReceivedByte != param.TotalByte || param.TotalByte == 0L)
				{
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
					{
						if (e.ErrorMessage == null)
						{
							HandleException.ExceptionLogging(Config.LogFile, "Error in downloading thumbnail from: " + param.Uri, string.Empty, Config.WriteLog);
						}
						else
						{
							HandleException.ExceptionLogging(Config.LogFile, "ServiceManager: UpdateCompleted() :: " + e.ErrorMessage.Message, e.ErrorMessage.StackTrace, Config.WriteLog);
						}
					});
					OnProductThumbnailsDownload();
				}
				else
				{
					// If no pending entry matched ExtraInfo, the key-value pair stays default with
					// a null Value, and no file is moved.
					if (objProductInfo.Value != null)
					{
						string fileName = Config.EvraNexContent + "\\" + objProductInfo.Key + CommonUtil.ConcatenateString(".", "png");
						string newFileName = Config.GridThumbnailPath + objProductInfo.Key + CommonUtil.ConcatenateString(".", "png");
						try
						{
							GC.WaitForPendingFinalizers();
							// File.Move throws when the target already exists, so any older
							// thumbnail is deleted first.
							File.Delete(newFileName);
							File.Move(fileName, newFileName);
							objProductInfo.Value.ModifiedDate = CommonUtil.GetCurrentDateTime();
							Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
							{
								DatabaseManager.Instance.UpdateThumbnailVersion(objProductInfo.Value.ID, objProductInfo.Value.ThumbnailVersion);
							});
						}
						catch (Exception ex2)
						{
							HandleException.ExceptionLogging(Config.LogFile, "ServiceManager: UpdateCompleted() :: " + ex2.Message, ex2.StackTrace, Config.WriteLog);
						}
						// The product is raised even when the move or the database update failed,
						// so listeners still receive it.
						Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
						{
							OnProductDataRetrieved(objProductInfo.Value);
						});
					}
				}
			}
			catch (Exception ex3)
			{
				OnProductThumbnailsDownload();
				HandleException.ExceptionLogging(Config.LogFile, "UpdateCompleted() " + ex3.Message, ex3.StackTrace, Config.WriteLog);
			}
			// Runs on every path, including after a caught exception, and schedules a 500 ms timer
			// that raises the synchronize-complete event.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
			{
				DispatcherTimer timer = new DispatcherTimer
				{
					Interval = new TimeSpan(0, 0, 0, 0, 500)
				};
				timer.Tick += OnSynchronizeTimerTick;
				timer.Start();
			});
		}

		private void OnSynchronizeTimerTick(object sender, EventArgs e)
		{
			// The timer is single-use: it unhooks and stops itself before the event, so each timer
			// fires it only once.
			DispatcherTimer timer = (DispatcherTimer)sender;
			if (timer != null)
			{
				timer.Tick -= OnSynchronizeTimerTick;
				timer.Stop();
			}
			SendSynchronizeCompleteEvent();
		}

		/// <summary>
		/// Counts one finished download per call. For example, with 10 thumbnails in the current
		/// packet and 25 in the list, the tenth call starts the next packet and the twenty-fifth
		/// ends the sync.
		/// </summary>
		private void OnProductThumbnailsDownload()
		{
			_iTotalDownloadedThumbnails++;
			if (Network.IsAvailable)
			{
				if (_iTotalDownloadedThumbnails == _iTotalThumbnailsToDownload && _iTotalDownloadedThumbnails < _objList.Count)
				{
					DownloadProductsInPackets();
				}
				else if (_iTotalDownloadedThumbnails == _objList.Count)
				{
					ClearLists();
					OnThumbnailsDownloadComplete();
				}
			}
			else if (_iTotalDownloadedThumbnails == _iTotalThumbnailsToDownload)
			{
				OnThumbnailsDownloadComplete();
				if (!Syncing)
				{
					SendServiceError(Errors.ERROR_500, "COD500: ", false);
				}
			}
		}

		private void ClearLists()
		{
			_objWebClients.Clear();
		}

		private void OnProductDataRetrieved(Product objProject)
		{
			EventHandler<ProductAddedEventArgs> productAdded = ProductAdded;
			if (productAdded != null)
			{
				ProductAddedEventArgs arg = new ProductAddedEventArgs
				{
					Data = objProject
				};
				productAdded(this, arg);
			}
		}

		private void OnThumbnailsDownloadComplete()
		{
			// With library optimization on, completion is signalled here only after Get All
			// Content was clicked.
			if (!Config.LibraryOptimizationEnable || Config.GetAllContentClicked)
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
				{
					SendSynchronizeCompleteEvent();
				});
			}
		}

		private void GetJSONfromService(string idsToGetdownloaded, string strUserName, string token, bool bProcessJSON, string strAllIDs, int iIndex)
		{
			try
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
				{
					if (!string.IsNullOrEmpty(idsToGetdownloaded))
					{
						// The response is handled later in this callback, which receives the
						// parsed object together with the captured user, token, flag, ID list and
						// index.
						Action<object> action = delegate(dynamic dynObj)
						{
							ProcessProductDetailServiceResponse(dynObj, strUserName, token, bProcessJSON, strAllIDs, iIndex);
						};
						// Fills the placeholders in the configured product-detail URL with the
						// requested IDs, tenant, user name and token.
						string uri = Config.ProductDetailURL.Replace("[productids]", idsToGetdownloaded).Replace("[tenant]", Config.Tenant).Replace("[USERNAME]", strUserName)
							.Replace("[TOKEN]", token);
						GetResponseFromRESTServices(uri, action, null);
					}
				});
			}
			catch (Exception ex)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetJSONfromService() " + ex.Message, ex.StackTrace, Config.WriteLog);
			}
		}

		private void ProcessProductDetailServiceResponse(dynamic dynObj, string strUserName, string token, bool bProcessJSON, string strAllIDs, int iIndex)
		{
			try
			{
				if (!string.IsNullOrEmpty(Convert.ToString(dynObj)))
				{
					AddProductsToMasterList(dynObj.productdetail);
				}
				AddMyUploadsToMasterList();
				// A non-empty list with bProcessJSON set goes on to JSON handling; without the
				// flag, the next batch of IDs is processed; an empty list ends the sync.
				if (_objList.Count > 0 & bProcessJSON)
				{
					OnJSONReceived(false);
				}
				else if (_objList.Count > 0 && !bProcessJSON)
				{
					ProcessProductIDs(strAllIDs, strUserName, token, iIndex);
				}
				else
				{
					SendSynchronizeCompleteEvent();
				}
			}
			catch (Exception ex)
			{
				HandleException.ExceptionLogging(Config.LogFile, "ProcessProductDetailServiceResponse()" + ex.Message, ex.StackTrace, Config.WriteLog);
				// On any failure, JSON handling still runs, with true passed to it.
				OnJSONReceived(true);
			}
		}

		private void AddProductsToMasterList(dynamic productsList)
		{
			// Each item is converted inside its own try, so one bad entry is logged and skipped
			// without stopping the rest.
			foreach (dynamic item in productsList)
			{
				try
				{
					Product product = ConvertJsonToProduct(item, false);
					if (product != null)
					{
						KeyValuePair<string, Product> item2 = new KeyValuePair<string, Product>(product.ID, product);
						_objList.Add(item2);
						if (Config.LibraryOptimizationEnable)
						{
							currentProductList.Add(item2);
							// IDs are added to the offline list only when they are not already
							// present and Get All Content was not clicked.
							if (!OfflineContentList.Contains(item2.Key) && !Config.GetAllContentClicked)
							{
								OfflineContentList.Add(item2.Key);
							}
						}
					}
				}
				catch (Exception ex)
				{
					HandleException.ExceptionLogging(Config.LogFile, "AddProductsToMasterList()" + ex.Message, ex.StackTrace, Config.WriteLog);
				}
			}
		}

		private void AddProductsToDB(dynamic productsList)
		{
			foreach (dynamic item in productsList)
			{
				try
				{
					Product product = ConvertJsonToProduct(item, false);
					if (product != null)
					{
						// Filter information is written before the product itself for each
						// converted item.
						AddFilterInfoToDB(product);
						DatabaseManager.Instance.Add(product);
					}
				}
				catch (Exception ex)
				{
					HandleException.ExceptionLogging(Config.LogFile, "AddProductsToDB()" + ex.Message, ex.StackTrace, Config.WriteLog);
				}
			}
		}

		public void AddProductToMasterList(Product objProduct)
		{
			// Skips any product whose ID is already a key in the master list, so repeated calls
			// add no duplicates.
			if (!_objList.Any((KeyValuePair<string, Product> x) => x.Key.Equals(objProduct.ID)))
			{
				KeyValuePair<string, Product> item = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
				_objList.Add(item);
			}
		}
	}
}
