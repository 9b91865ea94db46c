/*
 * Contract for reading the app's version, build and identifier, the device's OS version, name,
 * model and maker, and its notification features and push token type.
 */
using System;
using Gartetro.Models;
using Gartetro.Models.Enums;

namespace Gartetro.Core.Interfaces
{
	/// <summary>
	/// Native app information interface.
	/// </summary>
	public interface IAppInfo
	{
		string AppVersion { get; }
		string AppBuild { get; }
		string AppIdentifier { get; }
		Version OsVersion { get; }
		string DeviceName { get; }
		string DeviceModel { get; }
		string DeviceManufacturer { get; }
		NotificationFeatures NotificationFeatures { get; }
		PushTokenType PushTokenType { get; }
	}
}
