using System.Text;
using UnityEngine;

public partial class gameSystem {
    private void del_msg_com(GameLib app, string msg) {
        int i, j, len, flag;
        len = msg.Length;
        // Finds the first "T(" marker; if there is none, i ends at len and the second loop does
        // nothing.
        for (i = 0; i < len; i++) {
            if (msg[i] == 'T' && i + 1 < len && msg[i + 1] == '(') {
                break;
            }
        }
        flag = 0;
        for (; i < len; i++) {
            // The flag makes only the first ')' at or after the marker count.
            if (flag == 0 && msg[i] == ')') {
                if (i < len) {
                    j = get_top_msg_idx2(app);
                    if (j >= 0) {
                        // Stores the text after that ')', which is empty when ')' is the last
                        // character, into the slot returned by get_top_msg_idx2; a negative index
                        // skips the store.
                        app.top_msg[j] = msg.Substring(i + 1);
                    }
                }
                flag = 1;
            }
        }
    }
    private void del_msg_str(GameLib app, StringBuilder ret_msg, string msg) {
        int i;
        int len = msg.Length;
        for (i = 0; i < len; i++) {
            // Copies each span from '%' through the next ')' inclusive, or to the end if none
            // follows; all other text is dropped.
            if (msg[i] == '%') {
                for (; i < len; i++) {
                    ret_msg.Append(msg.Substring(i, 1));
                    if (msg[i] == ')') {
                        break;
                    }
                }
            }
        }
    }
    private void del_com_str(GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, string msg) {
        int i;
        int len = msg.Length;
        for (i = 0; i < len; i++) {
            // For "a%b%c", ret_msg becomes "ac" and ret_msg2 becomes "a%bc".
            if (msg[i] == '%') {
                ret_msg2.Append(msg.Substring(i, 1));
                i++;
                for (; i < len; i++) {
                    // The closing '%' is consumed but never appended.
                    if (msg[i] == '%') {
                        break;
                    }
                    ret_msg2.Append(msg.Substring(i, 1));
                }
            } else {
                ret_msg.Append(msg.Substring(i, 1));
                ret_msg2.Append(msg.Substring(i, 1));
            }
        }
    }
}
