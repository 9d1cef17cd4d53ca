#!/usr/bin/env python3
"""Stand-in for the SMTP server that EmailTraceListener (002_IxnerenTools/src/Diagnostics)
sends through with System.Net.Mail and the mailSettings of the config file.
Accepts every message (EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, QUIT) on 127.0.0.1 and
writes each one, with its envelope, to OUTDIR as NNNN.eml.  Usage: smtp_stub.py PORT OUTDIR"""
import itertools, os, socketserver, sys, threading

OUT = sys.argv[2]
COUNT = itertools.count(1)
LOCK = threading.Lock()


class Handler(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode())
        self.wfile.flush()

    def handle(self):
        self.reply("220 127.0.0.1 SMTP stand-in")
        sender, rcpts = None, []
        for raw in self.rfile:
            line = raw.decode("utf-8", "replace").rstrip("\r\n")
            cmd = line[:4].upper()
            if cmd == "EHLO":
                self.reply("250-127.0.0.1\r\n250 8BITMIME")
            elif cmd == "HELO":
                self.reply("250 127.0.0.1")
            elif cmd == "MAIL":
                sender, rcpts = line.split(":", 1)[1].strip(), []
                self.reply("250 OK")
            elif cmd == "RCPT":
                if sender is None:
                    self.reply("503 MAIL first")
                    continue
                rcpts.append(line.split(":", 1)[1].strip())
                self.reply("250 OK")
            elif cmd == "DATA":
                if not rcpts:
                    self.reply("503 RCPT first")
                    continue
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                body = []
                for d in self.rfile:
                    if d.rstrip(b"\r\n") == b".":
                        break
                    body.append(d[1:] if d.startswith(b"..") else d)
                with LOCK:
                    path = os.path.join(OUT, "%04d.eml" % next(COUNT))
                    with open(path + ".tmp", "wb") as f:
                        f.write(("X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (sender, ", ".join(rcpts))).encode())
                        f.writelines(body)
                    os.replace(path + ".tmp", path)
                sender, rcpts = None, []
                self.reply("250 OK queued")
            elif cmd == "RSET":
                sender, rcpts = None, []
                self.reply("250 OK")
            elif cmd == "NOOP":
                self.reply("250 OK")
            elif cmd == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("502 Command not implemented")


if __name__ == "__main__":
    os.makedirs(OUT, exist_ok=True)
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    srv = socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("smtp stand-in on 127.0.0.1:%d -> %s" % (srv.server_address[1], OUT), flush=True)
    srv.serve_forever()
