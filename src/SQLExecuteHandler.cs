/*
 * Declares SQLExecuteHandler as a class with no fields or methods.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UniRx.Async;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Timers;

public class SQLExecuteHandler
{
}
