/*
 * Picks a command factory from the suffix of a command name: names ending in _RES get a
 * ResponseCommandFactory, and names ending in _REQ get a RequestCommandFactory.
 */
using System;

namespace WELVINIA.Framework.Network.Command 
{
    #region コメント

    /// <summary>
    /// ファクトリ-メーカー
    /// </summary>
    /// <remarks>
    /// Pattern:Factary-Friend
    /// 任意のRequest / Responseメッセージ作成クラスを製造する
    /// 相手方による作成クラスを選別することにより、メッセージ作成工程をそれに
    /// ファクトリクラスを選択して作る。その過程により、自分のメッセージ作成コードが
    /// より簡潔になる。
    /// </remarks>

    #endregion

    public class CommandFactoryMaker
    {
        #region パブリックメソッド

        
        /// <summary>
        /// 相手方に応じたメッセージ作成工程クラスを作成する
        /// </summary>
        /// <param name="commandString">作りたいメッセージクラスのイメージを決定するコマンド</param>
        /// <returns>CommandFactoryクラス</returns>
        public static AbstractCommandFactory CreateCommandFactory(string commandString)
        {
            // The suffix match is case-sensitive, and a null name throws NullReferenceException.
            // Any other suffix returns null, which callers must check.
            if (commandString.EndsWith("_RES"))
                return new Response.ResponseCommandFactory(); //createResponseを作るファクトリ
            else if (commandString.EndsWith("_REQ"))
                return new Request.RequestCommandFactory(); //createなRequestを作るファクトリ
            else
                return null;
        }

        #endregion

    }
}
