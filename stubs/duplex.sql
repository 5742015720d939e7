-- Stand-in for one Duplex host's Oracle database (server, client or the central SEDUPLEX), loaded
-- into a PostgreSQL database named after the host: the schemas dus (server account), duc (client
-- account) and dupind (central directory) with the tables DBSwitch_2 reads and writes, and the
-- server packages it calls as procedures that record each call in standin_calls.
CREATE SCHEMA dus;
CREATE SCHEMA duc;
CREATE SCHEMA dupind;

CREATE TABLE dus.ws (ws_id text PRIMARY KEY, ws_nr integer);
CREATE TABLE dus.pst_internal_code (code_id text PRIMARY KEY, int_code_char text, int_code_number integer);
CREATE TABLE dus.key_kr_seq_nr (seq_nr integer);
CREATE TABLE dus.zv_dgrp (step_type_nr integer);
CREATE TABLE dus.zv_da_file_status_send (file_status integer);
CREATE TABLE duc.key_kl_seq_nr (seq_nr integer);
CREATE TABLE dupind.poststelle_dup (oc text PRIMARY KEY, pstserver text, alive integer);

-- Each call: the procedure, its arguments and the account (schema) it ran as.
CREATE TABLE public.standin_calls (name text, args text, account text DEFAULT current_schema);

CREATE SCHEMA kr_send;
CREATE PROCEDURE kr_send.send_ok() LANGUAGE sql
    AS $$ INSERT INTO public.standin_calls (name, args) VALUES ('kr_send.send_OK', '') $$;

CREATE SCHEMA duplex_repl;
CREATE PROCEDURE duplex_repl.refresh(a text, b text, c text) LANGUAGE sql
    AS $$ INSERT INTO public.standin_calls (name, args) VALUES ('DUPLEX_REPL.REFRESH', concat_ws(',', a, b, c)) $$;

CREATE SCHEMA duplex_repl_duc;
CREATE PROCEDURE duplex_repl_duc.refresh_all_minus_postkonto(a text) LANGUAGE sql
    AS $$ INSERT INTO public.standin_calls (name, args) VALUES ('duplex_repl_duc.refresh_all_minus_postkonto', a) $$;
